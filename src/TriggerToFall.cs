using UnityEngine;

/// <summary>
/// Start of the falling zone. Once per reset, when the player enters, it hands the player an
/// umbrella, starts the slow fall at SpeedFall, allows slow fall and calls onPlayerEnter. The
/// instance entered last is ActiveInstance, so others can forbid slow fall.
/// </summary>
public class TriggerToFall : Trigger
{
    /// <summary>
    /// Shared by every instance; the umbrella room sets it from its difficulty.
    /// </summary>
    public static float SpeedFall = 3f;

    public static TriggerToFall ActiveInstance;

    [SerializeField] private GameObject m_prefabUmbrella;

    public System.Action onPlayerEnter;

    public bool CanSlowFall { get; set; }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (m_isTriggered || !other.CompareTag("Player"))
        {
            return;
        }
        CharacterBase character = other.GetComponentInParent<CharacterBase>();
        if (character == null || character != SingletonBehaviour<GameController>.Instance().GetCharacter())
        {
            return;
        }
        m_isTriggered = true;
        ActiveInstance = this;
        CanSlowFall = true;

        if (m_prefabUmbrella)
        {
            GameObject go = Instantiate(m_prefabUmbrella) as GameObject;
            Umbrella umbrella = go.GetComponent<Umbrella>();
            if (umbrella)
            {
                go.transform.SetParent(character.transform);
                go.transform.position = character.GetHatPosition();
                character.AttachUmbrella(umbrella);
            }
        }
        character.StartFall(SpeedFall);

        if (onPlayerEnter != null)
        {
            onPlayerEnter();
        }
    }

    void OnDestroy()
    {
        if (ActiveInstance == this)
        {
            ActiveInstance = null;
        }
    }
}
