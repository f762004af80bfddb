/*
 * Picks one of several GameObjects at random by integer weight. CheckRatios runs in Awake and
 * copies the weights into an ArrayList for Ratio.GetRandomIndex. If any weight is 0, every weight
 * is first overwritten with an even split of 100.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public struct RatioGameObject
{
	[SerializeField] int			m_ratio;
	[SerializeField] GameObject 	m_target;

	public int Ratio { get{ return m_ratio; } set{ m_ratio = value; } }
	public GameObject Target { get{ return m_target; } }
}

public class RatioGameObjects : MonoBehaviour {
	[SerializeField] RatioGameObject[] m_ratios;
	System.Collections.ArrayList m_probability = new System.Collections.ArrayList();

	#region Accessor
	public RatioGameObject[] Ratios { get{ return m_ratios; } set{ m_ratios = value; } }
	#endregion

	void Awake()
	{
		CheckRatios();
	}

	/// <summary>
	/// An empty array never reaches the division, because no zero weight can be found in it.
	/// </summary>
	void CheckRatios()
	{
		m_probability.Clear();
		
		bool toAssignValue = false;
		for (int i = 0; i < m_ratios.Length; i++)
		{
			if(m_ratios[i].Ratio == 0)
			{
				toAssignValue = true;
				break;
			}
		}
		if(toAssignValue)
		{
			// With four entries each gets 25. With three entries the remainder goes to the first
			// ones, giving 34, 33, 33.
			int quotient = 100 / m_ratios.Length;
			int remainder = 100 % m_ratios.Length;
			
			for (int i = 0; i < m_ratios.Length; i++)
			{
				if(remainder > 0)
				{
					m_ratios[i].Ratio = quotient + 1;
					--remainder;
				}
				else
				{
					m_ratios[i].Ratio = quotient;
				}
				
				m_probability.Add(m_ratios[i].Ratio);
			}
		}
		else
		{
			for(int i = 0; i < m_ratios.Length; i++)
			{
				m_probability.Add(m_ratios[i].Ratio);
			}
		}
	}
	
	public GameObject Get()
	{
		// Rebuilds when the array was replaced through Ratios with a different length. A
		// replacement of the same length keeps the old cached weights.
		if(m_probability.Count != m_ratios.Length)
		{
			CheckRatios();
		}
		
		if(m_probability.Count <= 0)
		{
			Debug.LogError("RatioGameObjects, Create Error: " + gameObject.name);
			return null;
		}
		
		int index = Ratio.GetRandomIndex(m_probability, 0);
		// A failed draw falls back to the first entry.
		if(index < 0)
		{
			index = 0;
		}
		
		return m_ratios[index].Target;
	}
}
