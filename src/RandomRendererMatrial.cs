/*
 * Every m_interval seconds, starting immediately, gives the target renderer a new copy of a
 * randomly chosen material. The previous copy is destroyed, so only one instance exists at a time.
 */
using UnityEngine;


public class RandomRendererMatrial : MonoBehaviour
{
	[SerializeField] private Renderer m_targetRenderer;
	[SerializeField] private Material[] m_materials;
	[SerializeField] private float m_interval;
	private int m_amountMaterial;
	private Material m_currentMaterial;

	private void Start()
	{
		m_amountMaterial = m_materials.Length;
		if (m_targetRenderer && m_amountMaterial > 0)
		{
			// Repeating starts only when there is a renderer and at least one material.
			InvokeRepeating("ChangeMaterial", 0, m_interval);
		}
	}

	private void ChangeMaterial()
	{
		Material material = Instantiate(m_materials[Random.Range(0, m_amountMaterial)]);
		m_targetRenderer.material = material;
		if (m_currentMaterial)
		{
			Destroy(m_currentMaterial);
		}
		m_currentMaterial = material;
	}
}
