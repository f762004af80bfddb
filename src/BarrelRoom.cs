/*
 * Builds and runs a river room in which the player is launched from barrel to barrel while a
 * crocodile tracks them from below. OnSetDifficulty lays out the level in a fixed order. It takes
 * the optional first barrel, adds generated barrels until the action zone ends, sorts them by x,
 * places and sets up their rotation and movement, spawns a hidden crocodile, and re-centres coin
 * markers between barrels. During play, touches launch a barrel, and child RoomActions call
 * RoomActionRunner to make the character jump or drop into the river, where the crocodile rises
 * from below the camera. The static useBarrelCount is zeroed on entry and reported as a mission
 * event on exit.
 */
using System.Collections.Generic;
using UnityEngine;

public class BarrelRoom : RoomBase {

  /// <summary>
  /// Action names are compared with RoomAction.ActionName in RoomActionRunner; any other name is
  /// ignored.
  /// </summary>
  private const string ROOM_ACTION_NAME_JUMP = "Jump";
  public const string ROOM_ACTION_NAME_JUMP_INTO_RIVER = "JumpIntoRiver";
  [SerializeField]
  private GameObject prefabCrocodile;
  [SerializeField]
  private GameObject prefabWaterVFX;

  [SerializeField]
  private Transform m_topHazardPos;
  [SerializeField]
  private Transform m_bottomHazardPos;
  [SerializeField]
  private Transform m_riverPos;

  [SerializeField]
  private Barrel m_firstBarrel;
  [SerializeField]
  private Vector2 m_jumpForce = new Vector2(0f, 500f);
  [SerializeField]
  private MinMax m_secondFromFirstBarrelDistance = new MinMax(7f, 8f);

  /// <summary>
  /// The counter is static, so every BarrelRoom shares it; it is reset on entry and reset again
  /// after being reported on exit.
  /// </summary>
  public static int useBarrelCount = 0;

  /// <summary>
  /// Holds the first barrel plus the generated ones; it is sorted by x after SortBarrel, and index
  /// 0 is treated as the leftmost.
  /// </summary>
  private List<Barrel> m_barrels = new List<Barrel>();
  /// <summary>
  /// This is null until CreateCrocodile runs, so the action-zone callbacks and JumpIntoRiver rely
  /// on OnSetDifficulty having run first.
  /// </summary>
  private Crocodile m_crocodile;
  public Crocodile MCrocodile {
    get {
      return m_crocodile;
    }
  }
  public override void OnEnterRoom() {
    base.OnEnterRoom();
    useBarrelCount = 0;
  }
  public override void OnEnterRoomLoad() {
    base.OnEnterRoomLoad();
    // Every child RoomAction is routed to RoomActionRunner, so Jump and JumpIntoRiver triggers
    // reach this room.
    RoomAction[] roomActios = GetComponentsInChildren<RoomAction>();
    foreach (RoomAction roomAction in roomActios) {
      roomAction.SetActionRunner(RoomActionRunner);
    }
  }
  public override void OnEnterActionZone() {
    base.OnEnterActionZone();
    CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
    m_crocodile.SetFollowingTarget(character.gameObject);
    m_crocodile.SetState(Crocodile.eState.kFollowing);
    m_crocodile.SetAnimation("crocodile_open", false, 1f);
    // Landing on a floor removes the following VFX; this handler is removed in OnExitRoom, not in
    // OnExitActionZone.
    character.OnEnterFloor += TouchFloor;
  }

  public override void OnExitActionZone() {
    base.OnExitActionZone();
    m_crocodile.SetFollowingTarget(null);
    m_crocodile.SetState(Crocodile.eState.kIdle);
    m_crocodile.SetAnimation("crocodile_idle", false, 1f);
  }

  public override void OnExitRoom() {
    base.OnExitRoom();
    CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
    character.OnEnterFloor -= TouchFloor;
    DestroyFollowingVFX(character.gameObject);
    MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.UseBarrel, useBarrelCount));
    useBarrelCount = 0;
  }
  void TouchFloor(CharacterBase character) {
    DestroyFollowingVFX(character.gameObject);
  }

  public override void OnTouch(Vector3 position) {
    base.OnTouch(position);

    // Barrels are tried in x order, and only the first one whose Launch returns true fires on each
    // touch; BeginClick runs only in that case.
    for (int i = 0; i < m_barrels.Count; i++) {
      Barrel barrel = m_barrels[i];
      if (barrel.Launch()) {
        BeginClick();
        break;
      }
    }
  }

  public override void OnRelease(Vector3 position) {
    EndTeach();
  }

  protected override void OnSetDifficulty(Difficulty difficulty) {
    difficulty.HazardCreater.SetActive(true);
    m_barrels.Clear();

    // Without a first barrel, generation starts at the zone entry; with one, it starts one random
    // gap past it, so a first barrel at x=10 with a gap of 7.4 gives the next at 17.4.
    Vector3 pos = m_colliderActionZoneIn.position;
    if (m_firstBarrel) {
      pos = m_firstBarrel.transform.position;
      pos.x += m_secondFromFirstBarrelDistance.RandomBetween();
      m_barrels.Add(m_firstBarrel);
    }
    // The cap limits the loop to 100 hazards, and it also ends the loop if Distance never moves
    // pos past the zone end.
    int infiniteLoopBlocker = 100;
    while (infiniteLoopBlocker > 0 && pos.x < m_colliderActionZoneEnd.position.x) {
      CreateHazard(difficulty, pos);
      pos.x += difficulty.Distance.RandomBetween();
      --infiniteLoopBlocker;
    }

    // Order matters: sorting must come first because AdjustBarrelPosition and CreateCrocodile both
    // read m_barrels[0], so at least one barrel is required.
    SortBarrel();
    AdjustBarrelPosition();
    AdjustBarrelDirection();
    CreateCrocodile();
    AdjustCoinDirection();
  }
  void CreateCrocodile() {
    // The crocodile starts 3 units left of the leftmost barrel and half a unit below the river
    // surface, hidden until JumpIntoRiver.
    Barrel barrel = m_barrels[0];

    GameObject goCrocodile = Instantiate(prefabCrocodile);
    goCrocodile.transform.SetParent(transform);
    float y = GetRiverPositionY() - 0.5f;
    goCrocodile.transform.position = new Vector3(barrel.transform.position.x - 3f, y, barrel.transform.position.z);
    m_crocodile = goCrocodile.GetComponent<Crocodile>();
    m_crocodile.m_posRiverY = y;
    m_crocodile.gameObject.SetActive(false);
    RecycleBin(goCrocodile);
  }
  private void AdjustCoinDirection() {
    // Only coin markers strictly inside the action zone are mixed with all barrels, and the mixed
    // list is sorted by x.
    List<Transform> coinAndBarrel = new List<Transform>();
    CoinSequence[] coins = GetComponentsInChildren<CoinSequence>();
    for (int i = 0; i < coins.Length; ++i) {
      GameObject goCoin = coins[i].gameObject;
      if (goCoin.transform.position.x <= m_colliderActionZoneIn.position.x ||
        goCoin.transform.position.x >= m_colliderActionZoneEnd.position.x) {
        continue;
      }
      coinAndBarrel.Add(goCoin.transform);
    }
    for (int i = 0; i < m_barrels.Count; ++i) {
      Barrel barrel = m_barrels[i];
      coinAndBarrel.Add(barrel.transform);
    }
    coinAndBarrel.Sort((Transform left, Transform right)=> {
      if (left.position.x > right.position.x) {
        return 1;
      } else if (left.position.x == right.position.x) {
        return 0;
      }
      return -1;
    });
    // Each CoinMarker-tagged entry moves halfway between its nearest barrels on either side and
    // takes the right barrel's y, so barrels at x=10 and x=18 put it at x=14; markers lacking a
    // barrel on either side keep their place.
    for (int i = 1; i < coinAndBarrel.Count - 1; ++i) {
      Transform to = coinAndBarrel[i];
      if (to.tag != "CoinMarker") continue;
      if (to.gameObject.GetComponent<CoinSequence>()) {
        RecycleBin(to.gameObject);
      }

      Transform left = null;
      for (int j = i - 1; j >= 0; --j) {
        if (coinAndBarrel[j].GetComponent<Barrel>()) {
          left = coinAndBarrel[j];
          break;
        }
      }
      Transform right = null;
      for (int j = i + 1; j < coinAndBarrel.Count; ++j) {
        if (coinAndBarrel[j].GetComponent<Barrel>()) {
          right = coinAndBarrel[j];
          break;
        }
      }
      if (left == null || right == null) continue;
      Vector3 pos = to.position;
      pos.x = (left.position.x + right.position.x) / 2.0f;
      pos.y = right.position.y;
      to.position = pos;
    }
  }
  private List<Vector3> GetHazardPositions() {
    var all = new List<Vector3>();
    // Positions come back in the list's current order; Vector3 is a struct, so these are copies.
    for (int i = 0; i < m_barrels.Count; ++i) {
      all.Add(m_barrels[i].transform.position);
    }
    return all;
  }
  void AdjustBarrelDirection() {
    for (int i = 0; i < m_barrels.Count; i++) {
      Barrel barrel = m_barrels[i];
      // Rotation is cleared before Init and the random tilt below, so a tilt from an earlier
      // layout does not add to the new one.
      barrel.transform.rotation = Quaternion.identity;
      barrel.Init(-90f);
      // The check is on the exact type, so a subclass of these barrel types matches no branch.
      if (typeof(EasyBarrel) == barrel.GetType()) {
        EasyBarrel barrel_ = (EasyBarrel)barrel;
        if (barrel_) {
          // The angle starts at half the rotate range plus a tilt of 0 to 89 degrees, added in
          // both directions; for example, a range of 120 and a tilt of 30 give 90, with z turned
          // by -30 when clockwise.
          barrel_.m_curRotateAngle = barrel_.m_rotateAngle / 2f;
          int degree = Random.Range(0, 90);
          int direction = Random.Range(0, 100);
          if (direction < 50) {
            barrel_.SetRotateDirection(EasyBarrel.eRotateDirection.kClockwise);
            barrel_.transform.Rotate(0f, 0f, -degree);
            barrel_.m_curRotateAngle += degree;
          }
          else {
            barrel_.SetRotateDirection(EasyBarrel.eRotateDirection.kCounterClockwise);
            barrel_.transform.Rotate(0f, 0f, degree);
            barrel_.m_curRotateAngle += degree;
          }
        }
      }
      else if (typeof(HardBarrel) == barrel.GetType()) {
        HardBarrel barrel_ = (HardBarrel)barrel;
        if (barrel_) {
          // Hard barrels get the same random tilt as easy ones, plus vertical travel with a random
          // starting direction.
          barrel_.m_curRotateAngle = barrel_.m_rotateAngle / 2f;
          int degree = Random.Range(0, 90);
          int direction = Random.Range(0, 100);
          if (direction < 50) {
            barrel_.SetRotateDirection(EasyBarrel.eRotateDirection.kClockwise);
            barrel_.transform.Rotate(0f, 0f, -degree);
            barrel_.m_curRotateAngle += degree;
          }
          else {
            barrel_.SetRotateDirection(EasyBarrel.eRotateDirection.kCounterClockwise);
            barrel_.transform.Rotate(0f, 0f, degree);
            barrel_.m_curRotateAngle += degree;
          }

          // The bounds are pulled in by half the barrel width so it stays between the markers;
          // bottom -2, top 4 and width 1 give -1.5 to 3.5.
          Vector3 bottomHazardPos = GetBottomHazardPos();
          bottomHazardPos.y += barrel.GetWidth() / 2f;
          Vector3 topHazardPos = GetTopHazardPos();
          topHazardPos.y -= barrel.GetWidth() / 2f;
          barrel_.SetMoveCondition(bottomHazardPos, topHazardPos);
          direction = Random.Range(0, 100);
          if (direction < 50) {
            barrel_.SetMoveDirection(HardBarrel.eMoveDirection.kUp);
          }
          else {
            barrel_.SetMoveDirection(HardBarrel.eMoveDirection.kDown);
          }
        }
      }
      else if (typeof(MediumBarrel) == barrel.GetType()) {
        // Medium barrels are not tilted here; they get travel bounds and always start moving up.
        MediumBarrel barrel_ = (MediumBarrel)barrel;
        Vector3 bottomHazardPos = GetBottomHazardPos();
        bottomHazardPos.y += barrel.GetWidth() / 2f;
        Vector3 topHazardPos = GetTopHazardPos();
        topHazardPos.y -= barrel.GetWidth() / 2f;

        barrel_.SetMoveCondition(bottomHazardPos, topHazardPos);
        barrel_.SetMoveDirection(MediumBarrel.eMoveDirection.kUp);
      }
    }
  }
  private void AdjustBarrelPosition() {
    // The leftmost barrel snaps to the HazardCreater position, and the others keep their x but get
    // a random y between the bottom and top hazard markers.
    m_barrels[0].transform.position = m_difficulty.HazardCreater.transform.position;
    for (int i = 1; i < m_barrels.Count; i++) {
      Barrel barrel = m_barrels[i];
      barrel.transform.position = new Vector3(barrel.transform.position.x, Random.Range(GetBottomHazardPos().y, GetTopHazardPos().y), barrel.transform.position.z);
    }
  }
  private void SortBarrel() {
    // Barrels are sorted by ascending x, and equal x values compare as equal.
    m_barrels.Sort(delegate (Barrel left, Barrel right) {
      if (left.gameObject.transform.position.x > right.gameObject.transform.position.x) {
        return 1;
      } else if (left.gameObject.transform.position.x == right.gameObject.transform.position.x) {
        return 0;
      }
      return -1;
    });
  }
  public Vector3 GetTopHazardPos() {
    return m_topHazardPos.position;
  }
  public Vector3 GetBottomHazardPos() {
    return m_bottomHazardPos.position;
  }
  private float GetRiverPositionY() {
    return m_riverPos.position.y;
  }
  private void CreateHazard(Difficulty difficulty, Vector3 pos) {
    BarrelTuningParameters barrelTuningParameters = difficulty.HazardCreater.GetComponent<BarrelTuningParameters>();
    // The tuning parameters pick which barrel prefab to spawn; the new object is added to the list
    // only if it has a Barrel.
    BarrelTuningParameter barrelTuningParameter = barrelTuningParameters.Get();
    GameObject goHazard = Instantiate(barrelTuningParameter.target);
    goHazard.transform.SetParent(difficulty.HazardCreater.transform);
    goHazard.transform.position = pos;
    Barrel barrel = goHazard.GetComponent<Barrel>();
    if (barrel) {
      m_barrels.Add(barrel);
    }
    RecycleBin(goHazard);
  }

  private void RoomActionRunner(RoomAction roomAction) {
    if (ROOM_ACTION_NAME_JUMP.Equals(roomAction.ActionName)) {
      SingletonBehaviour<GameController>.Instance().CharacterJump(m_jumpForce);
      ShowTeacher();
    }
    else if (ROOM_ACTION_NAME_JUMP_INTO_RIVER.Equals(roomAction.ActionName)) {
      CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
      // This runs only for a controllable character: the body is made kinematic so physics stops
      // moving it, and it is pinned to the river's y.
      if (character && !character.IsNotControl()) {
        character.GetComponent<Rigidbody2D>().isKinematic = true;
        character.SetAnimation("float", true);
        Vector3 pos = new Vector3(character.transform.position.x, GetRiverPositionY(), character.transform.position.z);
        character.transform.position = pos;
        DestroyFollowingVFX(character.gameObject);
        Helper.LoadVFX(prefabWaterVFX, character.transform.position, false);

        m_crocodile.gameObject.SetActive(true);
        // The crocodile appears 3 units below the camera's bottom edge, so it rises from
        // off-screen.
        m_crocodile.transform.position = new Vector3(pos.x, GetCameraBottomY() - 3f, pos.z);
        m_crocodile.SetAnimation("crocodile_attack2", false, 1f);
        m_crocodile.SetState(Crocodile.eState.kDive);
      }
    }
  }
  public static float GetCameraBottomY() {
    // orthographicSize is half the view height, so a camera at y=5 with size 6 has its bottom edge
    // at -1.
    float extentY = Camera.main.orthographicSize;
    float posY = Camera.main.gameObject.transform.position.y;
    return posY - extentY;
  }

  public static void CreateFollowingVFX(GameObject target) {
    // The VFX is renamed so DestroyFollowingVFX can find it by name, and it is parented and raised
    // half a unit above the target.
    GameObject goVFX = Helper.LoadVFX("VFX/Barrelroom_Character_02", target.transform.position, false);
    if (goVFX) {
      goVFX.name = "Barrelroom_Character_02";
      goVFX.transform.SetParent(target.transform);
      Vector3 pos = goVFX.transform.position;
      pos.y += 0.5f;
      goVFX.transform.position = pos;
    }
  }
  public static void DestroyFollowingVFX(GameObject target) {
    // FindChild looks only at direct children by name, so a VFX parented anywhere else is not
    // removed.
    Transform transformtVFX = target.transform.FindChild("Barrelroom_Character_02");
    if (transformtVFX) {
      Destroy(transformtVFX.gameObject);
    }
  }

  public override void Reset() {
    base.Reset();
    m_barrels.Clear();
    // A room without a first barrel has nothing more to reset here.
    if (m_firstBarrel) {
      m_firstBarrel.Reset();
    }
  }
}
