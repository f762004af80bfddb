using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One hazard tier of a room: the hazard creater to copy, the random distance between hazard rows,
/// and named tuning values (for example "FallSpeed" or "Cycles").
/// </summary>
[System.Serializable]
public class Difficulty
{
    [System.Serializable]
    public struct Attribute
    {
        public string m_key;
        public float m_value;
    }

    [SerializeField] private GameObject m_hazardCreater;
    [SerializeField] private MinMax m_distance;
    [SerializeField] private List<Attribute> m_attributes = new List<Attribute>();

    public GameObject HazardCreater { get { return m_hazardCreater; } }

    public MinMax Distance { get { return m_distance; } }

    /// <summary>
    /// The value stored under key; a missing key gives 0.
    /// </summary>
    public float ValueFloat(string key)
    {
        if (m_attributes != null)
        {
            foreach (Attribute attribute in m_attributes)
            {
                if (attribute.m_key == key)
                {
                    return attribute.m_value;
                }
            }
        }
        return 0f;
    }

    public int ValueInt(string key)
    {
        return Mathf.RoundToInt(ValueFloat(key));
    }
}
