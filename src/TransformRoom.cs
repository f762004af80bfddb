using UnityEngine;

/// <summary>
/// The door section the RoomLoader puts at the start of each loaded room. Its door closes while
/// the character waits for the next room to load (InRoom), opens to let it run on (OutRoom),
/// idles otherwise (Wait), and stages a revive (Revive).
/// </summary>
public class TransformRoom : Room
{
    public enum RoomStatus
    {
        InRoom,
        OutRoom,
        Revive,
        Wait,
    }

    [SerializeField] private SkeletonAnimation m_door;
    [SerializeField] private string m_aniClose = "close";
    [SerializeField] private string m_aniOpen = "open";
    [SerializeField] private string m_aniIdle = "idle";

    [SerializeField] private SkeletonAnimation m_reviveMachine;
    [SerializeField] private string m_aniRevive = "revive";
    [SerializeField] private GameObject m_vfxRevive;
    [SerializeField] private Transform m_vfxRevivePoint;

    private RoomStatus m_status = RoomStatus.Wait;

    /// <summary>
    /// The door is not a room of its own for music, gravity or analytics; it only tells the game
    /// controller, which sets it waiting.
    /// </summary>
    public override void OnEnterRoom()
    {
        SingletonBehaviour<GameController>.Instance().OnEnterRoom(this);
    }

    public void SetStatus(RoomStatus status)
    {
        m_status = status;
        switch (m_status)
        {
            case RoomStatus.InRoom:
            case RoomStatus.Revive:
                PlayDoor(m_aniClose, false);
                break;
            case RoomStatus.OutRoom:
                PlayDoor(m_aniOpen, false);
                break;
            default:
                PlayDoor(m_aniIdle, true);
                break;
        }
    }

    public void StartReviveAnimation()
    {
        SkeletonAnimation machine = m_reviveMachine ? m_reviveMachine : m_door;
        if (machine && machine.state != null)
        {
            machine.state.SetAnimation(0, m_aniRevive, false);
        }
    }

    public void PlayReviveVFX()
    {
        if (m_vfxRevive)
        {
            Helper.LoadVFX(m_vfxRevive, m_vfxRevivePoint ? m_vfxRevivePoint.position : transform.position);
        }
    }

    private void PlayDoor(string animation, bool loop)
    {
        if (m_door && m_door.state != null && !string.IsNullOrEmpty(animation))
        {
            m_door.state.SetAnimation(0, animation, loop);
        }
    }
}
