using System;
using UnityEngine;

/// <summary>
/// Death presentation per death cause (slow motion, camera zoom-in and screenshot timing), set on
/// the Configs prefab.
/// </summary>
public class cfgDeathEffects : MonoBehaviour
{
    [Serializable]
    public struct sDeathEffectParams
    {
        public CharacterBase.eCharacterDeathCause death;

        public bool slowmo;
        public float slowmoDelay;
        public float slowmoLength;
        public float slowmoRatio;

        public bool zoomin;
        public float zoominDelay;
        public float zoominLength;
        public float zoominRatio;
        public float zoominSpeed;
        public float screenshotDelay;

        public bool followCharacter;
    }

    [SerializeField]
    private sDeathEffectParams[] m_deathEffects;

    /// <summary>
    /// Returns the first entry for the cause, or a default entry with every effect off when none
    /// matches; GameController skips an entry whose death is not the cause asked for.
    /// </summary>
    public sDeathEffectParams GetDeathEffectParams(CharacterBase.eCharacterDeathCause cause)
    {
        if (m_deathEffects != null)
        {
            for (int i = 0; i < m_deathEffects.Length; i++)
            {
                if (m_deathEffects[i].death == cause)
                {
                    return m_deathEffects[i];
                }
            }
        }
        return new sDeathEffectParams();
    }
}
