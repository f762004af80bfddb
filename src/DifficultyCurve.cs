using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The run's difficulty curve (prefab Globals/DifficultyCurve): one entry per loaded room, giving
/// the hazard tier, game speed and music pitch. Rooms past the end keep the last entry.
/// </summary>
public class DifficultyCurve : SingletonBehaviour<DifficultyCurve>
{
    [System.Serializable]
    public class Data
    {
        public eDifficulty Difficulty = eDifficulty.EASY;
        public float GameSpeed = 1f;
        public float BackgroundMusicPitch = 1f;
        /// <summary>
        /// Camera effect played when the reward room's finish line is crossed at this speed.
        /// </summary>
        public GameObject m_vfx;
        /// <summary>
        /// Curve position this entry was handed out for; set by the RoomLoader.
        /// </summary>
        [HideInInspector] public int Index;
    }

    [SerializeField] private List<Data> m_curve = new List<Data>();

    /// <summary>
    /// A game-speed rise of at least this much between two rooms inserts a transition room and
    /// then a reward room.
    /// </summary>
    [SerializeField] private float m_judgedSpeedUp = 0.1f;

    public float JudgedSpeedUp { get { return m_judgedSpeedUp; } }

    /// <summary>
    /// Index is clamped to the curve, so a long run stays on the last entry. An empty curve gives
    /// an easy entry at normal speed.
    /// </summary>
    public Data Get(int index)
    {
        if (m_curve == null || m_curve.Count == 0)
        {
            return new Data();
        }
        return m_curve[Mathf.Clamp(index, 0, m_curve.Count - 1)];
    }
}
