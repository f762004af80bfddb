/*
 * Runs the death sequence after this sandwich kills the character. KilledTheCharacter records the
 * killer, finds the nearest tagged sandwich piece above, plays the stuck sound and clears the
 * progress flags. From then on, Update drags the character to m_characterTarget, plays its death
 * animation, lowers the upper piece onto it and finishes through deathCharacter. The three flags
 * limit each animation and the squish sound to one play per kill.
 */
using UnityEngine;

public class Sandwich : MonoBehaviour {

    private Transform m_sandwichUp;
    private Killer m_killer;
    [SerializeField] private Transform m_characterTarget;
    [SerializeField] private float m_speedMovingDeath;
    [SerializeField] private Vector2 m_offsetEmpty;
    private CharacterBase m_character;
    [SerializeField] private bool m_showPart;
    [SerializeField] private Vector2 m_scaleCharacter;
    [SerializeField] private AudioClip m_soundSquishCharacter;
    [SerializeField] private AudioClip m_soundJellyStuck;
    private bool m_soundSquished;
    private bool m_deathAnimStarted;
    private bool m_deathMeatStarted;


    void KilledTheCharacter(Killer killer)
    {
        m_killer = killer;
        m_character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (m_character)
        {
            m_character.SetAnimation("run_fast", true);
        }

        m_sandwichUp = FindSandwichUp();
        SingletonBehaviour<AudioManager>.Instance().Play(m_soundJellyStuck, transform);
        m_soundSquished = false;
        m_deathAnimStarted = false;
        m_deathMeatStarted = false;
    }

    void Update()
    {
        if(m_killer && m_character)
        {
            Vector2 newPos = m_character.transform.position;
            // lerp : character to empty position.
            bool isMoving = false;
            // X moves only while the character is left of the target, while y closes in from
            // either side. Lerp covers speed × deltaTime of the remaining gap each frame: speed 5
            // at 0.02 s per frame closes 10%.
            if(MathTool.FloatLess(newPos.x, m_characterTarget.position.x))
            {
                newPos.x = Mathf.Lerp(newPos.x, m_characterTarget.position.x, m_speedMovingDeath * Time.deltaTime);
                isMoving = true;
            }
            if(!MathTool.FloatEqual(newPos.y, m_characterTarget.position.y))
            {
                newPos.y = Mathf.Lerp(newPos.y, m_characterTarget.position.y, m_speedMovingDeath * Time.deltaTime);
                isMoving = true;
            }
            // The death stage begins only when neither axis needs to move, so the character is in
            // place before it is squashed.
            if (isMoving)
            {
                m_character.transform.position = newPos;
            }
            else
            {
                // set animation death
                if (!m_deathAnimStarted)
                {
                    m_character.SetAnimation("death", false);
                    m_deathAnimStarted = true;
                }

                if (m_sandwichUp)
                {
                    // lerp : sandwich down to character
                    m_sandwichUp.position = Vector2.MoveTowards(
                        m_sandwichUp.position,
                        (Vector2)m_characterTarget.position + m_offsetEmpty,
                        m_speedMovingDeath * Time.deltaTime);

                    // The less-than test also ends the drop when the piece is already at or below
                    // the target height.
                    if (m_sandwichUp.position.y < m_characterTarget.position.y + m_offsetEmpty.y ||
                        MathTool.FloatEqual(m_sandwichUp.position.y, m_characterTarget.position.y + m_offsetEmpty.y))
                    {
                        // deathCharacter runs on every frame from here on; only its animation is
                        // guarded by a flag.
                        deathCharacter(); // hide character ...
                        if(!m_soundSquished)
                        {
                            SingletonBehaviour<AudioManager>.Instance().Play(m_soundSquishCharacter, transform);
                            m_soundSquished = true;
                        }
                    }
                }
                else
                {
                    deathCharacter(); // hide character ...
                }
            }
        }
    }

    void deathCharacter()
    {
        // m_showPart chooses between hiding the shadow and playing death_meat once, or setting the
        // character's scale to m_scaleCharacter.
        if(m_showPart)
        {
            m_character.ShowShadow(false);
            if (!m_deathMeatStarted)
            {
                m_character.SetAnimation("death_meat", false);
                m_deathMeatStarted = true;
            }
        }
        else
        {
            m_character.transform.localScale = m_scaleCharacter;
        }
    }

    Transform FindSandwichUp()
    {
        Transform result = null;
        // The search covers the children of each child of this object's grandparent, and it needs
        // this object to have a grandparent.
        Transform allRoot = transform.parent.parent;

        foreach (Transform childTrans in allRoot)
        {
            //find child node in level config.
            foreach (Transform t in childTrans)
            {
                if (t.CompareTag("Sandwich"))
                {
                    // Among tagged pieces above this one the lowest wins: pieces at y 2 and 5 over
                    // this object at 0 give the piece at 2.
                    if (t.position.y > transform.position.y)
                    {
                        if (result)
                        {
                            if (t.transform.position.y < result.position.y)
                            {
                                result = t;
                            }
                        }
                        else
                        {
                            result = t;
                        }
                    }
                }
            }
        }

        return result;
    }
}
