/*
 * Builds a single vertical stack of lasers from a preset chosen by its m_ratio. Start runs
 * CreateAsync as a coroutine, which spawns m_count lasers 0.1 seconds apart as children of this
 * object.
 */
using UnityEngine;
using System.Collections;

public class LaserSingleStatic2 : MonoBehaviour {
    
    public GameObject m_laser;

    [SerializeField]
    private PresetInfo[] m_presetInfo;

    void Start()
    {
        StartCoroutine(CreateAsync());
    }

    IEnumerator CreateAsync()
    {
        var ratios = new System.Collections.ArrayList();

        for (var i = 0; i < m_presetInfo.Length; ++i)
        {
            ratios.Add(m_presetInfo[i].m_ratio);
        }

        var index = Ratio.GetRandomIndex(ratios);

        if (index >= 0)
        {
            for (var i = 0; i < m_presetInfo[index].m_count; ++i)
            {
                var go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                // Laser i is placed m_height + i * m_offsetY above this object; with m_height 1,
                // m_offsetY 0.5 and m_count 3 the offsets are 1, 1.5 and 2.
                go.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y + m_presetInfo[index].m_height + i * m_presetInfo[index].m_offsetY,
                    this.transform.position.z
                );
                go.transform.SetParent(this.transform);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    [System.Serializable]
    public struct PresetInfo
    {
        public int m_ratio;
        public float m_height;
        public float m_offsetY;
        public int m_count;
    }
}
