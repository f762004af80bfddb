/*
 * Once a living character reaches or passes this object's x position, sets the assigned Follower's
 * Target to the character's transform. It does this only once, until Reset clears the flag.
 */
using UnityEngine;

public class SetFollowerTarget : MonoBehaviour
{
    [SerializeField] private Follower m_follower;

    private bool m_isTriggered;

    public void Reset()
    {
        m_isTriggered = false;
    }

    void Update()
    {
        if (m_isTriggered)
        {
            return;
        }

        if (m_follower)
        {
            GameController gameCtrl = SingletonBehaviour<GameController>.Instance();
            if (gameCtrl != null)
            {
                CharacterBase character = gameCtrl.GetCharacter();
                if (character && !character.IsDead())
                {
                    // A dead character never triggers it, and the check repeats each frame until a
                    // living one passes.
                    if (character.transform.position.x >= transform.position.x)
                    {
                        m_follower.Target = character.transform;
                        m_isTriggered = true;
                    }
                }
            }
        }
    }
}
