/*
 * Keeps one inactive child instance of each prefab as a pool. On a repeating random timer it
 * activates a random pooled object at the spawner's origin and plays an optional effect. The
 * Action of a child TriggerToDestroyOther is set to Store, which hides a returned object and puts
 * it back in the pool. An object cannot be picked again until it comes back. Awake fills the pool
 * before Start begins the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class InstantiateInterval : MonoBehaviour {

    const string FUN_NAME_DROP_THING = "DropSomething";

    [SerializeField]
    GameObject[] m_thingsPrefab;

    [SerializeField]
    MinMax m_intervalTime;

    [SerializeField]
    GameObject m_vfxPrefab;

    ParticleSystem m_vfx;

    List<GameObject> m_targets = new List<GameObject>();

	// Use this for initialization
	void Awake () 
    {
        if (m_thingsPrefab != null)
        {
            for (int i = 0; i < m_thingsPrefab.Length; i++)
            {
                GameObject target = GameObject.Instantiate(m_thingsPrefab[i]) as GameObject;
                if (target)
                {
                    target.transform.SetParentE(this.transform);
                    target.transform.localPosition = Vector2.zero;
                    target.SetActive(false);
                    m_targets.Add(target);
                }
            }
        }
	}

    void Start()
    {
        // With no prefabs the timer never starts.
        if (m_thingsPrefab.Length < 1)
        {
            return;
        }
        if (m_vfxPrefab)
        {
            GameObject vfx = GameObject.Instantiate(m_vfxPrefab) as GameObject;
            if (vfx)
            {
                vfx.transform.SetParentE(this.transform);
                vfx.transform.localPosition = Vector2.zero;
                m_vfx = vfx.GetComponentInChildren<ParticleSystem>();
                m_vfx.Stop();
            }
        }
        TriggerToDestroyOther t = GetComponentInChildren<TriggerToDestroyOther>();
        if (t)
        {
            t.Action = Store;
        }

        // DropSomething reschedules itself each time, so a single chain of drops runs from here.
        Invoke(FUN_NAME_DROP_THING, m_intervalTime.RandomBetween());
    }

    void DropSomething()
    {
        // The effect plays only when an object was actually taken. An empty pool still
        // reschedules.
        if (New() != null && m_vfx)
        {
            m_vfx.Play();
        }
        Invoke(FUN_NAME_DROP_THING, m_intervalTime.RandomBetween());
    }

    GameObject New()
    {
        if (m_targets.Count > 0)
        {
            GameObject go = m_targets[Random.Range(0, m_targets.Count)];
            if (go)
            {
                go.SetActive(true);
                go.transform.localPosition = Vector2.zero;
                SpriteRenderer sr = base.gameObject.GetComponent<SpriteRenderer>();
                if (sr)
                {
                    SpriteRenderer[] ts = go.GetComponentsInChildren<SpriteRenderer>();
                    for (int i = 0; i < ts.Length; i++)
                    {
                        ts[i].sortingLayerName = sr.sortingLayerName;
                        // Places the object one order below the spawner on the same layer, so it
                        // draws behind it.
                        ts[i].sortingOrder = sr.sortingOrder - 1;
                    }
                }
                // Removing the object from the pool keeps it from being picked twice before Store
                // returns it.
                m_targets.Remove(go);

                return go;
            }
        }
        return null;
    }

    void Store(GameObject target)
    {
        if (target == null)
        {
            return;
        }
        target.SetActive(false);
        m_targets.Add(target);
    }
}
