/*
 * Spawns one static laser in Start, as a child of this object, at the height of a preset chosen by
 * its m_ratio.
 */
using UnityEngine;

public class LaserSingleStatic : MonoBehaviour {

    public GameObject m_laser;

    [SerializeField]
    private HeightPresetInfo[] m_heightPresetInfo;

    private void Start()
    {
        System.Collections.ArrayList ratioList = new System.Collections.ArrayList();

        for (int i = 0; i < m_heightPresetInfo.Length; ++i)
        {
            ratioList.Add(m_heightPresetInfo[i].m_ratio);
        }

        // Holds the chosen preset index, not a length; a negative value means no laser is spawned.
        int length = Ratio.GetRandomIndex(ratioList);

        if (length >= 0)
        {
            GameObject go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            go.transform.position = new Vector3(
                this.transform.position.x,
                this.transform.position.y + m_heightPresetInfo[length].m_height,
                this.transform.position.z
            );
            go.transform.SetParent(this.transform);
        }
    }

    public enum eHeightPreset
    {
        LOW,
        MEDIEM,
        HIGH
    };

    [System.Serializable]
    public struct HeightPresetInfo
    {
        /// <summary>
        /// Not read here; only m_ratio and m_height affect which laser appears and where.
        /// </summary>
        public eHeightPreset m_heightPreset;
        public int m_ratio;
        public float m_height;
    }
}
