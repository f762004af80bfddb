/*
 * Handles the KilledTheCharacter message that Killer sends upwards: on the first kill only, it
 * shows the hole sprite and snaps the game's character to the target position.
 */
using UnityEngine;

public class IceHole : MonoBehaviour
{
    //ham-hole-enemy-ice-spike. Need to use script only

    [SerializeField] Transform m_hole;                      //Hole image
    [SerializeField] Transform m_posCharacter;              //Target position
    Killer m_killer;                                        //Killer ref

    void KilledTheCharacter (Killer killer)
    {
        if (m_killer) return;

        m_killer = killer;
        CharacterBase character = SingletonBehaviour<GameController>.Instance ().GetCharacter ();
        if (character)
        {
            m_hole.gameObject.SetActive (true);
            character.transform.position = m_posCharacter.position;
        }
    }
}
