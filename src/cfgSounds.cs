using UnityEngine;

/// <summary>
/// Game sounds by ID; each clip is the Resources asset "Audios/&lt;SoundID name&gt;".
/// </summary>
public static class cfgSounds
{
    /// <summary>
    /// GameController picks the gameplay music by casting 1..3 to this enum, so the three gameplay
    /// tracks must follow BGM_MAIN.
    /// </summary>
    public enum SoundID
    {
        BGM_MAIN = 0,
        BGM_SPEED_2,
        BGM_SPEED_3,
        BGM_SPEED_4,
        COIN_TAKEN,
    }

    /// <summary>
    /// Resources gives the same clip for the same path, so GameController can compare clips to
    /// avoid restarting a track.
    /// </summary>
    public static AudioClip GetAudioClip(SoundID soundID)
    {
        return Resources.Load<AudioClip>("Audios/" + soundID.ToString());
    }
}
