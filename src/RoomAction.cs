/*
 * A tagged trigger area that calls a runner delegate, supplied by its room, when an object with a
 * listed tag touches it. It fires at most once until Reset clears the latch. RoomActionEnter fires
 * on trigger or collision enter, with two named actions that may skip firing. RoomActionExit fires
 * on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomAction : MonoBehaviour, Resettable
{
    [SerializeField]
    private string m_actionName;

    public delegate void RoomActionRunner(RoomAction roomAction);

    /// <summary>
    /// Set by RoomActionEnter to the object of the last trigger that reached the end of
    /// OnTriggerEnter2D, before the tag is checked.
    /// </summary>
    public GameObject hitTarget;

    [SerializeField]
    private List<string> m_triggerManTags;

    private bool m_isTriggered = false;

    private RoomActionRunner m_runner;

    public string ActionName
    {
        get
        {
            return m_actionName;
        }
    }

    public void Reset()
    {
        m_isTriggered = false;
    }

    public void SetActionRunner(RoomActionRunner runner)
    {
        m_runner = runner;
    }

    /// <summary>
    /// It does not latch when there is no runner or the tag is not listed, so a later hit can still
    /// fire.
    /// </summary>
    protected void Triggering(string tag)
    {   
        if (m_isTriggered)
        {
            return;
        }

        if(m_runner == null)
        {
            return;
        }

        if (m_triggerManTags.Contains(tag))
        {
            m_isTriggered = true;

            m_runner(this);
        }
    }
}

public class RoomActionEnter : RoomAction
{
    /// <summary>
    /// For "JumpIntoRiver", a player with an effective boat skill drops into water at this
    /// trigger's height and the action does not fire. For "ChangeDirectionR", a player whose kid
    /// skill is in god mode is ignored. Any other case records hitTarget and tries to trigger.
    /// </summary>
    void OnTriggerEnter2D(Collider2D other)
    {   
        if ("JumpIntoRiver".Equals(ActionName))
        {
            // 状态一定要是跳下水
            if (other.CompareTag("Player")) 
            {
                CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
                if (character)
                {
                    SkillBoat boat = character.GetComponent<SkillBoat>();
                    if (boat && boat.IsEffective())
                    {                        
                        character.DropInWater(transform.position.y, 1f);
                        return;
                    }
                }
            }
        }
        else if("ChangeDirectionR".Equals(ActionName))
        {
            if (other.CompareTag("Player")) 
            {
                CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
                if (character)
                {
                    SkillKid kid = character.GetComponent<SkillKid>();
                    if (kid && kid.IsGod())
                    {                        
                        return;
                    }
                }
            }
        }


        hitTarget = other.gameObject;
        Triggering(other.tag);
    }

    /// <summary>
    /// The collision path neither sets hitTarget nor applies the named-action cases.
    /// </summary>
    void OnCollisionEnter2D(Collision2D other)
    {
        Triggering(other.gameObject.tag);
    }

    /// <summary>
    /// For a Player, it logs the full hierarchy path, for example "Root/Body/Player". localPos ends
    /// as the topmost parent's local position.
    /// </summary>
    void OnDebugTarget(GameObject target)
    {
        if (target.tag == "Player")
        {
            Debug.LogError("==============RoomActionEnter: Player===============");
            Debug.LogError ("+++ other: " + target.name);
            Debug.LogError ("+++ localpos: " + target.transform.localPosition);

            string pathName = target.name;
            Transform tf = target.transform;
            Vector3 localPos = target.transform.localPosition;
            while (tf != null)
            {
                tf = tf.parent;
                if (tf != null)
                {
                    pathName = tf.gameObject.name + "/" + pathName;
                    localPos = tf.localPosition;
                }
            }

            Debug.LogError(">>>> Target: " + pathName);
            Debug.LogError(">>>> LocPos: " + localPos);
        }
    }

    void ResetActive()
    {
    	// Makes this action's object active again.
    	gameObject.SetActive(true);
    }
}

public class RoomActionExit : RoomAction
{
    /// <summary>
    /// Fires when a listed tag leaves the trigger.
    /// </summary>
    void OnTriggerExit2D(Collider2D other)
    {        
        Triggering(other.tag);
    }

    void OnCollisionExit2D(Collision2D other)
    {
      Debug.Log("Collision");
        Triggering(other.gameObject.tag);
    }
}
