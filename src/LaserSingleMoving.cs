/*
 * Creates one moving laser in Start. A preset is chosen by its m_ratio, the laser is placed
 * m_height above this object, and a VMoving on it is set from the preset's direction, distance and
 * speed.
 */
using UnityEngine;
using System.Collections;

public class LaserSingleMoving : MonoBehaviour {

    public GameObject m_laser;

    [SerializeField]
    private MovePresetInfo[] m_presetInfo;

    private void Start()
    {
        System.Collections.ArrayList ratioList = new System.Collections.ArrayList();

        for (int i = 0; i < m_presetInfo.Length; ++i)
        {
            ratioList.Add(m_presetInfo[i].m_ratio);
        }

        // Holds the chosen preset index; a negative value means no laser is created.
        int move = Ratio.GetRandomIndex(ratioList);

        if (move >= 0)
        {
            GameObject go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
            go.transform.position = new Vector3(
                this.transform.position.x,
                this.transform.position.y + m_presetInfo[move].m_height,
                this.transform.position.z
            );
            go.transform.SetParent(this.transform);

            // A VMoving already on the spawned laser is reused, otherwise one is added, so the
            // settings below land on a single component.
            var move_over_time = go.GetComponent<VMoving>();
            if (move_over_time == null)
            {
                move_over_time = go.AddComponent<VMoving>();
            }
            // The mapping is crosswise: preset FROM_TOP gives VMoving FROM_BOTTOM, and every other
            // preset gives VMoving FROM_TOP.
            move_over_time.m_direction = (m_presetInfo[move].m_preset == eMovePreset.FROM_TOP ? VMoving.eDirection.FROM_BOTTOM : VMoving.eDirection.FROM_TOP);
            move_over_time.m_distance = m_presetInfo[move].m_distance;
            move_over_time.m_speed = m_presetInfo[move].m_speed;
        }
    }

    public enum eMovePreset
    {
        FROM_BOTTOM,
        FROM_TOP
    };

    [System.Serializable]
    public struct MovePresetInfo
    {
        public eMovePreset m_preset;
        public int m_ratio;
        public float m_height;
        public float m_distance;
        public float m_speed;
    }
}
