/*
 * Gives the player wings on contact. Each time the object is enabled, it loads the wings prefab
 * from Resources, caches it in m_prefab, instantiates it, and parks the copy inactive under this
 * transform. When a Player-tagged object enters, it sets the shared static fly flag, activates the
 * wings and attaches them to the character, then makes the character flap. If the character is
 * then in the flapping state, the active room shows its teacher. The static flag is shared with
 * TriggerToStopFly, which clears it through CanFly.
 */
using UnityEngine;
using Characters;

public class TriggerToFly : MonoBehaviour
{

    /// <summary>
    /// Static, so there is one flag for every instance. It is read and written from outside through
    /// CanFly.
    /// </summary>
    private static bool m_canFly = true;
    public static bool CanFly
    {
        set
        {
            m_canFly = value;
        }
        get
        {
            return m_canFly;
        }

    }
    private const string RESOURCE_PATH_FLY_OBJ = "SceneObjects/Equipment/FlyWings";

    private GameObject m_prefab = null;
    [SerializeField] private FlyWithWings m_wings = null;

    private void OnEnable()
    {
        // Destroys any wings made on a previous enable before creating new ones, so repeated
        // enables replace the copy under this transform.
        if(m_wings != null)
        {
            Destroy(m_wings.gameObject);
        }
        // The prefab is loaded only on the first enable; later enables reuse the cached reference.
        if ( m_prefab == null ) m_prefab = Resources.Load(RESOURCE_PATH_FLY_OBJ) as GameObject;
        if ( m_prefab != null )
            m_wings = Instantiate(m_prefab).GetComponent<FlyWithWings>();
        
        if (m_wings != null)
        {
            m_wings.name = "Equip_wings";
            m_wings.transform.SetParent(transform);
            // Kept inactive until a player enters the trigger.
            m_wings.gameObject.SetActive(false);
        }else
        {
            Debug.Log(">>>>>>>>>>>>>> Create m_wings Error!!!");
        }
    }

    void OnTriggerEnter2D(Collider2D collider) {
        if (collider.gameObject.CompareTag("Player"))
        {
            m_canFly = true;
            CharacterBase character = collider.gameObject.GetComponentInParent<CharacterBase>();
            if (character)
            {
                if (m_wings != null) 
                { 
                    m_wings.gameObject.SetActive(true);
                    m_wings.Setup(character.transform);
                    character.AddFlyBehavior(m_wings);
                }else
                {
                    Debug.LogError(">>>>>>>>>> Can't Find Wings !!!");
                    // Returning here skips Flap, so a character without wings is not made to flap.
                    return;
                }
                character.Flap();
                // The teacher is shown only when Flap actually put the character into the flapping
                // state.
                if (character.GetState() == CharacterBase.eCharacterState.STATE_FLAPPING) {
                    RoomBase room = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as RoomBase;
                    if (room)
                    {
                        room.ShowTeacher();    
                    }
                }    
            }
        }
    }
}
