using UnityEngine;

/// <summary>
/// Running room with the robot dog (Chaser) behind the player. A tap jumps; the camera widens as
/// the dog falls back so that both stay in view.
/// </summary>
public class ChaseRoom : RoomBase
{
    [SerializeField] private float m_minCameraSize = 5f;
    [SerializeField] private float m_maxCameraSize = 7f;
    [SerializeField] private float m_cameraSmoothTime = 0.5f;

    /// <summary>
    /// ratio is the dog's distance over its starting distance (one screen width): 1 or more gives
    /// the widest view, 0 the closest.
    /// </summary>
    public void SetCameraSize(float ratio)
    {
        float size = Mathf.Lerp(m_minCameraSize, m_maxCameraSize, Mathf.Clamp01(ratio));
        CameraFollow.ZoomOut(size, m_cameraSmoothTime);
    }

    /// <summary>
    /// The tier's hazard creater places the dog behind the entrance; the room's reset removes it.
    /// </summary>
    protected override void LoadHazards(Difficulty difficulty)
    {
        GameObject creater = Instantiate(difficulty.HazardCreater) as GameObject;
        creater.transform.SetParent(transform);
        creater.transform.position = difficulty.HazardCreater.transform.position;
        creater.SetActive(true);
        creater.GetComponent<HazardCreater>().Create();
        m_hazardGameObjects.Add(creater);
    }

    /// <summary>
    /// The dog sets off at the tier's pace when the player enters the action zone.
    /// </summary>
    public override void OnEnterActionZone()
    {
        base.OnEnterActionZone();
        foreach (Chaser chaser in GetComponentsInChildren<Chaser>())
        {
            chaser.SetDifficulty(GetDifficulty());
        }
    }

    public override void OnExitActionZone()
    {
        base.OnExitActionZone();
        CameraFollow.ZoomIn();
        foreach (Chaser chaser in GetComponentsInChildren<Chaser>())
        {
            chaser.Stop();
        }
    }

    public override void OnTouch(Vector3 position)
    {
        base.OnTouch(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            BeginClick();
            character.Jump();
        }
    }

    public override void OnRelease(Vector3 position)
    {
        base.OnRelease(position);
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.StopJump();
        }
        EndTeach();
    }
}
