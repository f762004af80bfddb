/*
 * Places a pair of lasers once, in Start. A preset is chosen from m_gapPresetInfo by its m_ratio;
 * the first laser goes m_height above this object and the second m_interval above the first, both
 * as children of this object.
 */
using UnityEngine;

public class LaserDualStaticWide : MonoBehaviour {

    public GameObject m_laser;

    [SerializeField]
    private GapPresetInfo[] m_gapPresetInfo;

    private void Start()
    {
        System.Collections.ArrayList ratioList = new System.Collections.ArrayList();

        for (int i = 0; i < m_gapPresetInfo.Length; ++i)
        {
            ratioList.Add(m_gapPresetInfo[i].m_ratio);
        }

        // Holds the chosen preset index, not a width; a negative result creates nothing.
        int width = Ratio.GetRandomIndex(ratioList);

        if (width >= 0)
        {
            GameObject go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            go.transform.position = new Vector3(
                this.transform.position.x,
                this.transform.position.y + m_gapPresetInfo[width].m_height,
                this.transform.position.z
            );
            go.transform.SetParent(this.transform);

            GameObject go2 = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            // Measured from the first laser's final position, so the gap equals m_interval; with
            // m_height 1 and m_interval 3 the lasers sit 1 and 4 above this object.
            go2.transform.position = new Vector3(
                go.transform.position.x,
                go.transform.position.y + m_gapPresetInfo[width].m_interval,
                go.transform.position.z
            );
            go2.transform.SetParent(this.transform);
        }
    }

    public enum eGapPreset
    {
        NARROW,
        MEDIEM,
        WIDE
    };

    [System.Serializable]
    public struct GapPresetInfo
    {
        public eGapPreset m_gapPreset;
        public int m_ratio;
        public float m_height;
        public float m_interval;
    }
}
