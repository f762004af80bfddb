/*
 * Reports the PassJellyfish room action to MissionManager once, on the first collision or trigger
 * contact with a living character's object tagged Mission; the flag then blocks every later
 * report.
 */
using UnityEngine;

public class JellyFishMissionTrigger : MonoBehaviour
{
    bool isTriggerMission;

    // Use this for initialization
    void Start()
    {

    }

    public virtual void OnCollisionEnter2D(Collision2D other)
    {
        Check(other.gameObject);
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        Check(other.gameObject);
    }

    private void Check(GameObject other)
    {
        CharacterBase character = other.GetComponentInParent<CharacterBase>();
        if (character && !character.IsDead() && other.CompareTag("Mission") && !isTriggerMission)
        {
            isTriggerMission = true;
            MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.PassJellyfish));
        }
    }
}
