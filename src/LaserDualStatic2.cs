/*
 * Builds the same two-group laser stack as the moving variant but without movement. A coroutine
 * started from Start picks a preset by its m_ratio, then spawns m_count1 lasers and then m_count2
 * lasers, 0.1 seconds apart, all parented straight to this object.
 */
using UnityEngine;
using System.Collections;

public class LaserDualStatic2 : MonoBehaviour {

    public GameObject m_laser;

    [SerializeField]
    private PresetInfo[] m_presetInfo;

    [SerializeField]
    private int m_indexPreview;

    private void Start()
    {
        StartCoroutine(CreateAsync());
    }

    private IEnumerator CreateAsync()
    {
        var ratios = new System.Collections.ArrayList();

        for (var i = 0; i < m_presetInfo.Length; ++i)
        {
            ratios.Add(m_presetInfo[i].m_ratio);
        }

        // The chosen index replaces the serialized m_indexPreview; a negative value skips all
        // creation.
        m_indexPreview = Ratio.GetRandomIndex(ratios);

        if (m_indexPreview >= 0)
        {
            for (var i = 0; i < m_presetInfo[m_indexPreview].m_count1; ++i)
            {
                var go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                // Laser i of the first group sits m_height + i * m_offsetY1 above this object.
                go.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y + m_presetInfo[m_indexPreview].m_height + i * m_presetInfo[m_indexPreview].m_offsetY1,
                    this.transform.position.z
                );
                go.transform.SetParent(this.transform);
                yield return new WaitForSeconds(0.1f);
            }

            for (var i = 0; i < m_presetInfo[m_indexPreview].m_count2; ++i)
            {
                var go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                // The second group begins at m_height + m_count1 * m_offsetY1 + m_interval, one
                // step past the first group's last laser plus the gap; for example 2 + 3 * 1 + 4 =
                // 9.
                go.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y + m_presetInfo[m_indexPreview].m_height + m_presetInfo[m_indexPreview].m_count1 * m_presetInfo[m_indexPreview].m_offsetY1 + m_presetInfo[m_indexPreview].m_interval + i * m_presetInfo[m_indexPreview].m_offsetY2,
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
        public float m_offsetY1;
        public int m_count1;
        public float m_interval;
        public float m_offsetY2;
        public int m_count2;
    }
}
