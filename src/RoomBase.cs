/*
 * Drives a standard room through its lifecycle. On entering, it starts parallax movers, reports
 * first-time and tutorial events and rolls whether the scientist shows. OnEnterRoomLoad then
 * caches the character and builds hazards, drop items and coins for the chosen difficulty.
 * Difficulty comes from SetDifficultyCurveData, which must run before loading because
 * GenerateHazards and GetDifficulty read the stored curve data. Door, action-zone and hold
 * callbacks trigger the character's skill components, and OnExitRoom stops movers and sends room
 * events, mission updates and pass statistics. Objects registered through RecycleBin are destroyed
 * on Reset, along with the teacher's reset.
 */
using UnityEngine;
using System.Collections.Generic;

/*
-- 一般性的房间模板;
 
*/
public class RoomBase : Room {


    /// <summary>
    /// Per-difficulty setups. SetDifficultyCurveData switches off each one's HazardCreater, and the
    /// chosen one is passed to SetDifficulty and LoadHazards.
    /// </summary>
    [SerializeField] protected Difficulty m_easy;
    [SerializeField] protected Difficulty m_medium;
    [SerializeField] protected Difficulty m_hard;

    [SerializeField] protected Transform m_colliderRoomIn;
    [SerializeField] protected Transform m_colliderActionZoneIn;
    [SerializeField] protected Transform m_colliderActionZoneEnd;
    [SerializeField] protected Transform m_colliderRoomOut;

    /// <summary>
    /// The Difficulty set picked by SetDifficultyCurveData. It keeps its previous value if the
    /// curve data names none of the three levels.
    /// </summary>
    protected Difficulty m_difficulty;

    [SerializeField] protected DifficultyCurve.Data m_difficultyCurveData;

    /// <summary>
    /// Assigned by SetRoomInfo; GenerateCoins does nothing while it is null.
    /// </summary>
    protected RoomManager.RoomInfo m_roomInfo;

    /// <summary>
    /// Objects handed in through RecycleBin; Reset destroys each of them and empties the list.
    /// </summary>
    protected List<GameObject>  m_hazardGameObjects = new List<GameObject>();

    [SerializeField] public bool m_setCameraOffsetOnRoomEnter = false;
    [SerializeField] public float m_cameraOffsetY;
    [SerializeField] public float m_cameraOffsetX = 0.125f;
    [SerializeField] private float m_cameraSmoothing = 2;
    [SerializeField] private float m_cameraMaxSpeed = Mathf.Infinity;
    [SerializeField] private float m_cameraDeltaTime = 1;

    //-- 房间培训师
    [SerializeField]
    private UIRoomTeacher m_teacher;

	//-- 混在关卡里面的 科学家
	[SerializeField] private GameObject m_scientist;
	/// <summary>
	/// Chance in 0..1 that the scientist is shown on each room entry: 0 keeps it hidden, and 0.3
	/// shows it on about three entries in ten.
	/// </summary>
	[SerializeField] private float m_scientistAppearRatio;

    /// <summary>
    /// Cached by OnEnterRoomLoad; OnEnterDoorOpen and StartCharacterSkill skip all character work
    /// while it is null.
    /// </summary>
    public CharacterBase m_character;

    #region Override Methods

    public override void OnEnterRoom() {
        base.OnEnterRoom();

        StartParallaxMove();

        // Transition and reward rooms are left out of the per-room first-enter report.
        if (! (this is TransitionRoom) && ! (this is RewardRoom) ) {
            string enName = this.GetRoomInfo().m_enName;
            string conditionKey = "first_enter_" + enName;
            // PlayerPrefs.GetInt returns 0 for a missing key. So the first entry ever into a room
            // with this English name reports once, then stores 1 so later entries don't report
            // again.
            int conditional = PlayerPrefs.GetInt(conditionKey);
            if (conditional == 0) {
                string key = "Tutorial_" + enName + "_1st_enter";
                StatisticsAnalytics.CustomEvent(key);
                PlayerPrefs.SetInt(conditionKey, 1);
            }

        }

        // IsFirstWakeUpChar works as a small sequence: 1 here reports the first room entry and
        // moves it to 2, and OnExitRoom then reports the first exit and moves it to 0.
        if (SingletonBehaviour<GameController>.Instance().IsFirstWakeUpChar == 1) {
            StatisticsAnalytics.CustomEvent("Tutorial_1st_Enter_Room", m_roomInfo.m_enName);
            SingletonBehaviour<GameController>.Instance().IsFirstWakeUpChar = 2;
        }

        StatisticsAnalytics.CustomEvent("Room_EnterAny");

		if (m_scientist != null)
		{
			// Rolled anew on every entry, so the scientist's visibility can differ between visits
			// to the same room.
			float prob = Random.Range (0.0f, 1.0f);
			if (prob < m_scientistAppearRatio)
			{
				m_scientist.SetActive(true);
			}
			else
			{
				m_scientist.SetActive(false);
			}
		}

    }
    /// <summary>
    /// Load order after entering: the character is told about this room first, then hazards, drop
    /// items and coins are built. With no character, nothing is built.
    /// </summary>
    public virtual void OnEnterRoomLoad() {
        m_character = Helper.GetGameController().GetCharacter();
        if (m_character != null) {
            m_character.OnEnterRoom(this);
            // Reads m_difficultyCurveData, so SetDifficultyCurveData must have run before this.
            GenerateHazards();
            LoadDropItem();
            GenerateCoins();
        }
    }

    public override void OnEnterDoorOpen() {
        base.OnEnterDoorOpen();
        if (m_character != null) {
            StartCharacterSkill();
            m_character.OnPassDoor();
        }
    }

    /// <summary>
    /// Lets each skill component on the character count this room. Order matters: if Skill72Change
    /// or Skill72ChangeFake returns true from CountRoom, the method returns early and the zoom-out,
    /// eat-killer and effect-killer skills are skipped for this room.
    /// </summary>
    public virtual void StartCharacterSkill() {
        if(m_character == null) return;
 
        SkillGodMode god = m_character.GetComponent<SkillGodMode>();
        // God mode counts rooms only while it is active.
        if(god != null && god.IsGod ) {
            god.CountRoom(this);
        }
 
 
        SkillCactus cactus = m_character.GetComponent<SkillCactus>();
        if (cactus != null  ) {
            cactus.CountRoom(this);
        }

        SkillKid kid = m_character.GetComponent<SkillKid>();
        if (kid) {
            kid.CountRoom(this);
        }

        SkillShield shield = m_character.GetComponent<SkillShield>();
        if (shield != null) {
            shield.CountRoom(this);
        }

        Skill72Change skill72Step = m_character.GetComponent<Skill72Change>();
        if (skill72Step != null) {
            if (skill72Step.CountRoom(this)) {
                return;
            }
        }

        Skill72ChangeFake fakeSkill72 = m_character.GetComponent<Skill72ChangeFake>();
        if (fakeSkill72) {
            if (fakeSkill72.CountRoom(this)) {
                return;
            }
        }

        SkillZoomOut zoomOutOptimistic = m_character.GetComponent<SkillZoomOut>();
        if (zoomOutOptimistic != null) {
            zoomOutOptimistic.CountRoom();
        }

        // The killer skills are looked up in children too; OnExitRoom ends both effects again.
        SkillEatKiller eatKiller = m_character.GetComponentInChildren<SkillEatKiller>();
        if (eatKiller != null) {
            eatKiller.TakeEffect();
        }

        SkillEffectKiller animalKiller = m_character.GetComponentInChildren<SkillEffectKiller>();
        if (animalKiller != null) {
            animalKiller.Launch();
        }
    }

    public override void OnEnterActionZone() {
        base.OnEnterActionZone();
        // Forward movers run only while the character is inside the action zone.
        SetMoveFaward(true);
    }

    public override void OnExitActionZone() {
        base.OnExitActionZone();
        SetMoveFaward(false);

        #region Exit Action Zone
        GameController gctrl = SingletonBehaviour<GameController>.Instance();
        if (gctrl != null) {
            CharacterBase character = gctrl.GetCharacter();
            if (character != null) {
                // Leaving the action zone is when a carried key is dropped and, if still
                // effective, the fireworks fire.
                SkillDropKey target = character.GetComponent<SkillDropKey>();
                if (target != null) {
                    target.DropObject();
                }

                SkillPlayFireworks fireworks = character.GetComponent<SkillPlayFireworks>();
                if (fireworks && fireworks.IsEffective()) {
                    fireworks.TakeEffect();
                }
            }
        }
        #endregion

        #region evt
        GameEventParam evt = new GameEventParam();
        // Listeners learn which room's action zone was left from the room ID in _nParam.
        evt._nParam = m_roomID;
        Singleton<GameEventMgr>.Instance().SendEvent(GameEvent.GE_EXITACTIONZONE, evt);
        #endregion

        UIInfo uiInfo = SingletonBehaviour<UIManager>.Instance().InfoUI();
        if (uiInfo != null) {
            uiInfo.ResectTextInfo();
        }
    }

    public override void OnExitRoom() {
        base.OnExitRoom();

        // Undoes the StartParallaxMove call from OnEnterRoom.
        StopParallaxMove();

        #region evt
        GameEventParam eventInf;
        eventInf = new GameEventParam();
        eventInf._nParam = m_roomID;
        Singleton<GameEventMgr>.Instance().SendEvent(GameEvent.GE_EXITROOM, eventInf);

        PlayerEventParam pevent;
        // Reports the room as beaten, with its ID as both the event parameter and the room id.
        pevent = new PlayerEventParam();
        pevent.pe = RoDPlayerEvent.PE_BEATROOM;
        pevent.paramN = m_roomID;
        pevent.roomid = m_roomID;
        Singleton<PlayerEventMgr>.Instance().SendEvent(pevent);
        #endregion
        CharacterBase player = Helper.GetGameController().GetCharacter();
        if (player != null) {
            SkillEatKiller eatKiller = player.GetComponentInChildren<SkillEatKiller>();
            if (eatKiller != null) {
                eatKiller.LoseEffect();
            }
            SkillEffectKiller animalKiller = player.GetComponentInChildren<SkillEffectKiller>();
            if (animalKiller != null) {
                animalKiller.EndLaunch();
            }
        }

        if (m_teacher) {
            m_teacher.Reset();
        }


        // Counts all rooms passed and reports the running count as text, so the third exit reports
        // "3".
        Global.PassRoomCount ++;
        StatisticsAnalytics.CustomEvent("PlayerPassRoom", Global.PassRoomCount.ToString());

        // The difficulty in the pass statistic comes from the curve entry at RoomLoader's next
        // index, not from this room's stored curve data.
        DifficultyCurve.Data data = SingletonBehaviour<DifficultyCurve>.Instance().Get(SingletonBehaviour<RoomLoader>.Instance().m_difficultyCurveNextIndex);
        if((this is TransitionRoom) == false) {
            StatisticsAnalytics.CustomEvent("Pass_Room_" + this.m_roomInfo.m_enName + "_" + data.Difficulty);
        }

        StatisticsAnalytics.CustomEvent("Room_ExitAny");
        // Second half of the IsFirstWakeUpChar sequence: the value 2 is set by OnEnterRoom, and
        // resetting to 0 keeps the report from repeating.
        if (SingletonBehaviour<GameController>.Instance().IsFirstWakeUpChar == 2) {
            StatisticsAnalytics.CustomEvent("Tutorial_1st_Exit_Room", m_roomInfo.m_enName);
            SingletonBehaviour<GameController>.Instance().IsFirstWakeUpChar = 0;
        }

        // ExitRoom carries the room ID, while BeatRoom carries a count of 1 per exit.
        MissionManager.OnEvent(MissionEvent.ExitRoom, m_roomID);
        MissionManager.OnEvent(MissionEvent.BeatRoom, 1);
        // Room ID 16 on HARD also reports the boxing-ring mission action.
        if(m_roomID == 16 && GetDifficulty() == eDifficulty.HARD) {
            MissionManager.OnEvent(MissionEvent.RoomAction, new MissionRoomActionData(MissionRoomAction.BeatBoxingRingWithHardestLevel));
        }

        UIInfo info = SingletonBehaviour<UIManager>.Instance().InfoUI();
        if(info != null) {
            info.ResectTextInfo();
        }

        // Same first-time pattern as OnEnterRoom, using a separate first_complete key per room
        // name.
        if (!(this is TransitionRoom) && !(this is RewardRoom)) {
            string enName = this.GetRoomInfo().m_enName;
            string conditionKey = "first_complete_" + enName;
            int conditional = PlayerPrefs.GetInt(conditionKey);
            if (conditional == 0) {
                string key = "Tutorial_" + enName + "_1st_complete";
                StatisticsAnalytics.CustomEvent(key);
                PlayerPrefs.SetInt(conditionKey, 1);
            }
        }

    }

    public override void OnHold(Vector3 position) {
        base.OnHold(position);

        CharacterBase player = Helper.GetGameController().GetCharacter();
        if (player != null) {
            SkillShout skill = player.GetComponent<SkillShout>();
            if (skill != null) {
                skill.CanSound();
            }
        }
    }

    #endregion

    /// <summary>
    /// All three hazard creators are turned off first so none stays active from an earlier setting,
    /// and only the matching level is then applied. A difficulty outside EASY, MEDIUM and HARD
    /// stores the data but leaves m_difficulty and the coin total unchanged.
    /// </summary>
    public void SetDifficultyCurveData(DifficultyCurve.Data data) {
        m_hard.HazardCreater.SetActive(false);
        m_medium.HazardCreater.SetActive(false);
        m_easy.HazardCreater.SetActive(false);
        m_difficultyCurveData = data;
        if (m_difficultyCurveData.Difficulty == eDifficulty.EASY) {
            SetDifficulty(m_easy);
        }
        else if (m_difficultyCurveData.Difficulty == eDifficulty.MEDIUM) {
            SetDifficulty(m_medium);
        }
        else if (m_difficultyCurveData.Difficulty == eDifficulty.HARD) {
            SetDifficulty(m_hard);
        }
    }

    public DifficultyCurve.Data GetDifficultyCurveData() {
        return m_difficultyCurveData;
    }

    private void SetDifficulty(Difficulty difficulty) {
        // The coin total restarts at 0 because GenerateCoins adds to it rather than assigning it.
        m_coinTotalNum = 0;
        m_difficulty = difficulty;
        OnSetDifficulty(difficulty);
    }

    /// <summary>
    /// Hook for subclasses; empty here.
    /// </summary>
    protected virtual void OnSetDifficulty(Difficulty difficulty) {}

    public void SetRoomInfo(RoomManager.RoomInfo roomInfo) {
        m_roomInfo = roomInfo;
    }
     
    public RoomManager.RoomInfo GetRoomInfo() {
        return m_roomInfo;
    }

    protected void GenerateHazards() {
        // Picks the set from the stored curve data's difficulty, so any other value loads no
        // hazards.
        switch (m_difficultyCurveData.Difficulty) {
            case eDifficulty.EASY:
                LoadHazards(m_easy);
                break;
            case eDifficulty.MEDIUM:
                LoadHazards(m_medium);
                break;
            case eDifficulty.HARD:
                LoadHazards(m_hard);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Empty hook; subclasses build their hazards from the given set.
    /// </summary>
    protected virtual void LoadHazards(Difficulty difficulty) {}

    protected void LoadDropItem() {
        RoomManager roomManager = Helper.GetRoomManager();
        if(roomManager != null) {
            List<DropItem> dropItems = roomManager.GetDropItems(m_roomID);
            Transform[] points = null;
            // Drop points are the transforms under the first child of a RechargeZone child.
            // GetComponentsInChildren includes that first child itself, so item 0 is placed on it
            // and item 1 on its first descendant.
            Transform itemNode = transform.Find("RechargeZone");
            if(itemNode && itemNode.childCount > 0 && itemNode.GetChild(0)) {
                points = itemNode.GetChild(0).GetComponentsInChildren<Transform>();
            }
            if(dropItems != null) {
                for(int i=0, count=dropItems.Count; i<count; i++) {
                    DropItem item = dropItems[i];
                    Transform point = null;
                    // Items beyond the number of points fall back to the room root. With three
                    // points, for example, the fourth item uses its own m_pos.x.
                    if (points != null && i < points.Length) {
                        point = points[i];
                    }
                    string path = string.Empty;
                    if(item.m_itemID == DropItem.DropItemID.DropItemRebirthFlower) {
                        path = "SceneObjects/Skills/RebirthFlower";
                    }
                    else if (item.m_itemID == DropItem.DropItemID.DropItemCoinBox) {
                        path = "SceneObjects/Skills/DropCoinBox";
                    }
                    else if(item.m_itemID == DropItem.DropItemID.DropItemHeart) {
                        path = "SceneObjects/Skills/OneRevive";
                    }
                    else if(item.m_itemID == DropItem.DropItemID.DropItemKey) {
                        path = "SceneObjects/Skills/DropKey";
                    }
                    else if (item.m_itemID == DropItem.DropItemID.DropItemPortal) {
                        path = "SceneObjects/Skills/ItemPortal";
                    }
                    GameObject goItem = (GameObject)Object.Instantiate(Resources.Load(path));
                    if(goItem) {
                        if(point != null) {
                            goItem.transform.SetParent(point);
                            goItem.transform.localPosition = Vector3.zero;
                        }else {
                            goItem.transform.SetParent(transform);
                            // Fallback placement relative to the room: x from the item data, y at
                            // 0 and z fixed at 1.
                            goItem.transform.localPosition = new Vector3(item.m_pos.x, 0, 1);
                        }
                        // The item ID is passed on only to prefabs that carry a CoinBox.
                        CoinBox coinBox = goItem.GetComponent<CoinBox>();
                        if(coinBox) {
                            coinBox.SetItemID(item.m_itemID);
                        }
                    }
                }
            }
        }
    }

    public eDifficulty GetDifficulty() {
        return m_difficultyCurveData.Difficulty;
    }

    public virtual void GenerateCoins() {
        if(m_roomInfo == null) {
            return;
        }
        // Only active CoinSequence children are found, since GetComponentsInChildren skips
        // inactive objects by default. Each fills itself at the room's CoinLevel, and its
        // CoinNumber is added to m_coinTotalNum.
        CoinSequence[] coins = GetComponentsInChildren<CoinSequence>();

        foreach(CoinSequence coin in coins) {
            coin.GenerateCoins(m_roomInfo.CoinLevel);
            m_coinTotalNum += coin.CoinNumber;
        }
    }

    public void StartParallaxMove() {
        // Only active MoveBaseCharacter children are switched; StopParallaxMove mirrors this on
        // exit.
        MoveBaseCharacter[] ts = GetComponentsInChildren<MoveBaseCharacter>();
        foreach(var child in ts) {
            child.StartMoving(true);            
        }
    }

    public void StopParallaxMove() {
        MoveBaseCharacter[] ts = GetComponentsInChildren<MoveBaseCharacter>();
        foreach(var child in ts) {
            child.StartMoving(false);
        }
    }

    public void SetMoveFaward(bool moving) {
        MoveForward[] ts = GetComponentsInChildren<MoveForward>();
        foreach(var child in ts) {
            child.StartMoving(moving);
        }
    }

    public virtual void OnTrigger(GameObject target) {

    }

    static UITutorialPopup.Callback ii;
    /// <summary>
    /// Pauses the game with COMMON_PAUSE and shows the control tutorial popup for this room ID.
    /// Confirming restores the state recorded as last, so the game resumes as it was before the
    /// pause. Returns without pausing when the room has no popup info.
    /// </summary>
    void DoTutorialControlPopup()
    {
        TutorialManager.ToturialControlPopupInfo info = SingletonBehaviour<TutorialManager>.Instance().GetToturialControlPopupInfo(GetRoomID());
        if (info == null)
            return;

        string title = info.m_title;
        string animationName = info.m_animationName;

        SingletonBehaviour<GameController>.Instance().SetGameState(GameController.eGameState.COMMON_PAUSE);
        UITutorialControlPopup ui = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UITutorialControlPopup>("UI/UITutorialControlPopup");
        if (ui)
        {
            ui.OnConfirm =new UITutorialPopup.Callback(() =>
                    {
                        SingletonBehaviour<GameController>.Instance().SetGameState(SingletonBehaviour<GameController>.Instance().GetLastGameState());
                    });

            ui.SetStyle(UITutorialPopup.eStyle.Confirm);
            ui.SetTitle(title);
            ui.SetAnimation(animationName, true);
        }
    }

    public void RecycleBin(GameObject trash) {
        // Registers an object to be destroyed on the next Reset.
        m_hazardGameObjects.Add(trash);
    }

    public override void Reset()
    {
        // Registered objects are destroyed and the list is cleared before base.Reset runs, so a
        // later Reset won't try to destroy the same object again.
        for(int i=0;i<m_hazardGameObjects.Count;i++)
        {
            Destroy(m_hazardGameObjects[i]);
        }
        m_hazardGameObjects.Clear();


        base.Reset();

        if (m_teacher)
        {
            m_teacher.Reset();
        }
    }

    //-- 显示关卡说明
    public void ShowTeacher()
    {
        // The teacher is shown only while the room info is not marked as passed.
        if (m_teacher && !m_roomInfo.IsPassed)
        {
            m_teacher.Show();
        }
    }
    //--     == 结束教学, （完成指定事件）
    protected void EndTeach()
    {
        if (m_teacher)
        {
            m_teacher.EndTeach();
        }
    }

    protected void BeginHold()
    {
        if (m_teacher)
        {
            m_teacher.BeginHold();
        }
    }

    protected void BeginClick()
    {
        if (m_teacher)
        {
            m_teacher.BeginClick();
        }
    }

}
