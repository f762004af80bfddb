/*
 * Runs a room with a flying painting hazard, where jumping stays off until EnableJump is called.
 * After that, touch starts a jump, release stops it, and a PaintingRevive room action revives the
 * painting. LoadHazards picks a speed list by difficulty and instantiates the difficulty's
 * HazardCreater. It then gives the first created FlyPainting its speeds, change interval and cycle
 * count, all read from difficulty attributes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasementArtCollection : RoomBase {

  private const string ROOM_ACTION_NAME_PAINTING_REVIVE = "PaintingRevive";

  /// <summary>
  /// These keys are read as integers from Difficulty to tune the painting.
  /// </summary>
  private const string ATTRIBUTE_KEY_INTERVAL_CYCLE_MIN = "MinIntervalCycleToChangeSpeed";
  private const string ATTRIBUTE_KEY_INTERVAL_CYCLE_MAX = "MaxIntervalCycleToChangeSpeed";
  private const string ATTRIBUTE_KEY_CYCLES = "Cycles";

  [SerializeField]
  private List<Vector3> m_easySpeeds;
  [SerializeField]
  private List<Vector3> m_mediumSpeeds;
  [SerializeField]
  private List<Vector3> m_hardSpeeds;
  public FlyPainting m_flyPainting;

  public GameObject aHazard;

  /// <summary>
  /// The flag is cleared on every room entry, only EnableJump sets it, and it gates both touch and
  /// release.
  /// </summary>
  private bool m_isJumpEnabled;

  public override void OnEnterRoom() {
    m_isJumpEnabled = false;
    base.OnEnterRoom();
  }

  public override void OnTouch(UnityEngine.Vector3 position) {
    if (m_isJumpEnabled) {
      base.OnTouch(position);
      CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
      if (character) {
        character.Jump();
        BeginClick();
      }
    }
  }

  public override void OnRelease(Vector3 position) {
    if (m_isJumpEnabled) {
      base.OnRelease(position);

      CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
      if (character) {
        character.StopJump();
      }
      EndTeach();
    }
  }

  public void EnableJump() {
    m_isJumpEnabled = true;
    // Room actions are wired here rather than on load, so the runner is attached only once jumping
    // is enabled.
    RoomAction[] roomActios = GetComponentsInChildren<RoomAction>();
    foreach (RoomAction roomAction in roomActios) {
      roomAction.SetActionRunner(RoomActionRunner);
    }
    ShowTeacher();
  }

  protected override void LoadHazards(Difficulty difficulty) {
    List<Vector3> speeds;
    // Any difficulty other than medium or hard falls back to the easy speeds.
    if (GetDifficulty() == eDifficulty.MEDIUM) {
      speeds = m_mediumSpeeds;
    }
    else if (GetDifficulty() == eDifficulty.HARD) {
      speeds = m_hardSpeeds;
    }
    else {
      speeds = m_easySpeeds;
    }

    if (aHazard != null) {
      // A previous hazard is deactivated, not destroyed, before it is replaced.
      aHazard.gameObject.SetActive(false);
    }

    aHazard = Instantiate(difficulty.HazardCreater);
    if (aHazard) {
      m_hazardGameObjects.Add(aHazard);
      aHazard.SetActive(true);
      aHazard.transform.SetParentE(transform);
      aHazard.transform.position = difficulty.HazardCreater.transform.position;
      HazardCreater hazardCreater = aHazard.GetComponent<HazardCreater>();
      if (hazardCreater) {
        Transform[] created = hazardCreater.Create();
        // Only the first created transform is configured, and it is expected to carry a
        // FlyPainting.
        if (created.Length > 0) {
          m_flyPainting = created[0].GetComponent<FlyPainting>();
          // Integer attributes form the range, so a min of 2 and a max of 5 give MinMax(2, 5).
          m_flyPainting.IntervalChangeSpeed = new MinMax(difficulty.ValueInt(ATTRIBUTE_KEY_INTERVAL_CYCLE_MIN), difficulty.ValueInt(ATTRIBUTE_KEY_INTERVAL_CYCLE_MAX));
          m_flyPainting.Speeds = speeds;
          m_flyPainting.Cycles = difficulty.ValueInt(ATTRIBUTE_KEY_CYCLES);
        }
      }
    }
  }

  public void RoomActionRunner(RoomAction roomAction) {
    if (ROOM_ACTION_NAME_PAINTING_REVIVE.Equals(roomAction.ActionName)) {
      if (m_flyPainting) {
        m_flyPainting.Revive();
      }
    }
  }
}
