/*
 * On Awake, spawns one copy of each prefab as a child placed at this object's origin, then removes
 * its own SpriteRenderer. Reset destroys the spawned copies and spawns fresh ones.
 */
using System.Collections.Generic;
using UnityEngine;


public class PrefabsInstantiate : MonoBehaviour, Resettable
{
	[SerializeField] private Transform[] m_prefabs;

	private List<GameObject> m_prefabGameObjects = new List<GameObject>();

	public void Reset()
	{
		for (int i = 0; i < m_prefabGameObjects.Count; i++)
		{
			Destroy(m_prefabGameObjects[i]);
		}
		m_prefabGameObjects.Clear();
		DoInstantiate();
	}
	
	private void Awake()
	{
		DoInstantiate();
		Destroy(GetComponent<SpriteRenderer>());
	}
	
	private void DoInstantiate()
	{
		for (int i = 0; i < m_prefabs.Length; i++)
		{
			Transform prefab = m_prefabs[i];
			if (prefab == null)
			{
				continue;
			}
			// Null slots are skipped. Every spawned copy is tracked so Reset destroys exactly the
			// objects this component created.
			Transform obj = Instantiate(prefab);
			if (obj)
			{
				m_prefabGameObjects.Add(obj.gameObject);
				obj.SetParentE(transform);
				obj.localPosition = Vector2.zero;
			}
		}
	}
}
