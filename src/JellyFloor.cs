using UnityEngine;


/// <summary>
/// Floor slime: on a kill it zooms the camera and pulls the dead character down to a point fixed at
/// kill time.
/// </summary>
public class JellyFloor : MonoBehaviour, Resettable
{
    Killer m_killer;                                                //Ref
    [SerializeField] float m_offsetDeathPosY;                   //Customize death pos
    /// <summary>
    /// Stored as a value so the target stays put while the character moves.
    /// </summary>
    Vector2 m_targetPos;                                        //As m_offsetDeathPosY is relative to main char whose pos is continually changing
                                                                //...we need to record this first before dying, otherwise input ref is always null, because
                                                                //..killer is null after character is killed.

    [SerializeField] float m_speedMovingDeath = 0.05f;          //Main character moving speed when dying.

    //
    // <sumamry>
    // Resettable
    public void Reset ()
    {
        //Reset the logic
        m_killer = null;
    }

    // <sumamry>
    // Camera zoom as character is eaten
    //
    void KilledTheCharacter (Killer killer)
    {
        if (killer)
        {
            //Set logic and reference
            m_killer = killer;
            CharacterBase character = SingletonBehaviour<GameController>.Instance ().GetCharacter ();
            if (character)
            {
                //Freeze updating shadow pos continually.
                character.ShowShadow(false);

                //Pre-record pos
                m_targetPos.x = character.transform.position.x;
                // X comes from the character and Y from this floor, so the character sinks
                // straight down.
                m_targetPos.y = transform.position.y + m_offsetDeathPosY;

                //Camera zoom
                CameraZoom cameraZoom = Camera.main.GetComponent<CameraZoom>();
                if (cameraZoom)
                {
                    cameraZoom.ZoomIn ((Vector3)m_targetPos);
                }
            }
        }
    }

    void Update()
    {
        //Particularly moving the character to the dest pos in a dying situation asap

        // <sumamry>
        // Moving his character when dying
        if (m_killer)
        {
            // <sumamry>
            // Get character once is dying
            CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
            // Only moves the character while it is dead; lerp speed is a per-frame fraction.
            if (character && character.IsDead())
            {
                Vector2 start = character.transform.position;
                float x = Mathf.Lerp(start.x, m_targetPos.x, m_speedMovingDeath);
                float y = Mathf.Lerp(start.y, m_targetPos.y, m_speedMovingDeath);
                character.transform.position = new Vector2 (x, y);
            }
        }
    }
}
