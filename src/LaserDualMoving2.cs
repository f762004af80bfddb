/*
 * Picks one preset from m_presetInfo, builds two stacked groups of lasers under their own child
 * roots, and then sets both roots moving vertically. Start launches CreateAsync as a coroutine.
 * The coroutine gathers every preset's m_ratio, lets Ratio.GetRandomIndex choose an index, and
 * stores it in m_indexPreview. The lasers of each group spawn one at a time, 0.1 seconds apart, so
 * the full stack appears over several frames. Once both groups exist, the switch on the preset's
 * m_move adds a VMoving to each root, so each group moves as one body with the preset's distance
 * and speed.
 */
using UnityEngine;
using System.Collections;

public class LaserDualMoving2 : MonoBehaviour {

    public GameObject m_laser;

    [SerializeField]
    private PresetInfo[] m_presetInfo;

    /// <summary>
    /// Serialized so it shows in the Inspector, but CreateAsync overwrites it with the index it
    /// picks at runtime.
    /// </summary>
    [SerializeField]
    private int m_indexPreview;

    private void Start()
    {
        StartCoroutine(CreateAsync());
    }

    private IEnumerator CreateAsync()
    {
        // Holds one m_ratio per preset, in the same order as m_presetInfo, so the returned index
        // maps straight back into the array.
        var ratios = new System.Collections.ArrayList();

        for (var i = 0; i < m_presetInfo.Length; ++i)
        {
            ratios.Add(m_presetInfo[i].m_ratio);
        }

        m_indexPreview = Ratio.GetRandomIndex(ratios);

        // A negative index means no preset was chosen, and then no root objects or lasers are
        // created.
        if (m_indexPreview >= 0)
        {
            // The first group gets its own root so that one VMoving on the root moves all of its
            // lasers together.
            var root1 = new GameObject("LaserDualMoving2Root1");
            root1.transform.SetParent(this.transform);

            for (var i = 0; i < m_presetInfo[m_indexPreview].m_count1; ++i)
            {
                // Each laser is created at x = -1000 and then placed on the stack at this object's
                // x and z.
                var go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                // Laser i sits m_height + i * m_offsetY1 above this object; with m_height 2,
                // m_offsetY1 1 and m_count1 3 the offsets are 2, 3 and 4.
                go.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y + m_presetInfo[m_indexPreview].m_height + i * m_presetInfo[m_indexPreview].m_offsetY1,
                    this.transform.position.z
                );
                go.transform.SetParent(root1.transform);
                // Spawning pauses 0.1 seconds per laser, so a group of n lasers takes n * 0.1
                // seconds before the next step runs.
                yield return new WaitForSeconds(0.1f);
            }

            var root2 = new GameObject("LaserDualMoving2Root2");
            root2.transform.SetParent(this.transform);

            for (var i = 0; i < m_presetInfo[m_indexPreview].m_count2; ++i)
            {
                var go = Instantiate(m_laser, new Vector3(-1000.0f, 0.0f, 0.0f), Quaternion.identity) as GameObject;
                // The second group starts one m_offsetY1 step past the first group's last laser,
                // plus m_interval; with the numbers above and m_interval 4, m_offsetY2 0.5, the
                // offsets are 9, 9.5, 10 and so on.
                go.transform.position = new Vector3(
                    this.transform.position.x,
                    this.transform.position.y + m_presetInfo[m_indexPreview].m_height + m_presetInfo[m_indexPreview].m_count1 * m_presetInfo[m_indexPreview].m_offsetY1 + m_presetInfo[m_indexPreview].m_interval + i * m_presetInfo[m_indexPreview].m_offsetY2,
                    this.transform.position.z
                );
                go.transform.SetParent(root2.transform);
                yield return new WaitForSeconds(0.1f);
            }

            // An m_move value outside these cases leaves both roots without a VMoving, so the
            // lasers stay where they were placed.
            switch (m_presetInfo[m_indexPreview].m_move)
            {
                // Both presets give the two roots the same direction, mapped crosswise:
                // BOTH_FROM_BOTTOM sets VMoving FROM_TOP and BOTH_FROM_TOP sets VMoving
                // FROM_BOTTOM.
                case eMovePreset.BOTH_FROM_BOTTOM:
                case eMovePreset.BOTH_FROM_TOP:
                    {
                        var move = root1.AddComponent<VMoving>();
                        if (move)
                        {
                            move.m_direction = (m_presetInfo[m_indexPreview].m_move == eMovePreset.BOTH_FROM_BOTTOM ? VMoving.eDirection.FROM_TOP : VMoving.eDirection.FROM_BOTTOM);
                            move.m_distance = m_presetInfo[m_indexPreview].m_distance;
                            move.m_speed = m_presetInfo[m_indexPreview].m_speed;
                        }
                    }
                    {
                        var move = root2.AddComponent<VMoving>();
                        if (move)
                        {
                            move.m_direction = (m_presetInfo[m_indexPreview].m_move == eMovePreset.BOTH_FROM_BOTTOM ? VMoving.eDirection.FROM_TOP : VMoving.eDirection.FROM_BOTTOM);
                            move.m_distance = m_presetInfo[m_indexPreview].m_distance;
                            move.m_speed = m_presetInfo[m_indexPreview].m_speed;
                        }
                    }
                    break;
                // The lower group gets FROM_TOP and the upper group FROM_BOTTOM, so the two roots
                // move in opposite directions.
                case eMovePreset.BOTH_FROM_MIDDLE:
                    {
                        var move = root1.AddComponent<VMoving>();
                        if (move)
                        {
                            move.m_direction = VMoving.eDirection.FROM_TOP;
                            move.m_distance = m_presetInfo[m_indexPreview].m_distance;
                            move.m_speed = m_presetInfo[m_indexPreview].m_speed;
                        }
                    }
                    {
                        var move = root2.AddComponent<VMoving>();
                        if (move)
                        {
                            move.m_direction = VMoving.eDirection.FROM_BOTTOM;
                            move.m_distance = m_presetInfo[m_indexPreview].m_distance;
                            move.m_speed = m_presetInfo[m_indexPreview].m_speed;
                        }
                    }
                    break;
                // The lower group gets FROM_BOTTOM and the upper group FROM_TOP, the reverse of
                // BOTH_FROM_MIDDLE.
                case eMovePreset.FROM_BOTTOM_FROM_TOP:
                    {
                        var move = root1.AddComponent<VMoving>();
                        if (move)
                        {
                            move.m_direction = VMoving.eDirection.FROM_BOTTOM;
                            move.m_distance = m_presetInfo[m_indexPreview].m_distance;
                            move.m_speed = m_presetInfo[m_indexPreview].m_speed;
                        }
                    }
                    {
                        var move = root2.AddComponent<VMoving>();
                        if (move)
                        {
                            move.m_direction = VMoving.eDirection.FROM_TOP;
                            move.m_distance = m_presetInfo[m_indexPreview].m_distance;
                            move.m_speed = m_presetInfo[m_indexPreview].m_speed;
                        }
                    }
                    break;
            }
        }
    }

    public enum eMovePreset
    {
        BOTH_FROM_BOTTOM,
        BOTH_FROM_TOP,
        BOTH_FROM_MIDDLE,
        FROM_BOTTOM_FROM_TOP,
    };

    /// <summary>
    /// One selectable layout: m_ratio feeds the random choice, the height, offset, count and
    /// interval fields place the two groups, and m_distance and m_speed go to each VMoving added.
    /// </summary>
    [System.Serializable]
    public struct PresetInfo
    {
        public eMovePreset m_move;
        public int m_ratio;
        public float m_height;
        public float m_offsetY1;
        public int m_count1;
        public float m_interval;
        public float m_offsetY2;
        public int m_count2;
        public float m_distance;
        public float m_speed;
    }
}
