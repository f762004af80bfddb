/*
 * Runs a bonus room in which the player jumps through hazards spread across the action zone and
 * collects coins placed by a policy component. OnEnterRoomLoad passes RoomActionRunner to every
 * child RoomAction, and the "CrossLine" action then changes the animations, flag colour and music
 * and plays an effect. Touch input counts only from OnEnterActionZone until OnExitRoom or Reset.
 * While sprint is allowed, from OnEnterRoom until OnExitActionZone, Update puts the character in
 * the running state. RoomLoader's transition-room count picks the difficulty, music tier and TV
 * icon, and hazards spawn in a coroutine before coins are generated.
 */
using System.Collections;
using UnityEngine;

public class RewardRoom : RoomBase
{
    /// <summary>
    /// Vertical shift added to every coin tagged "CoinMarker" that the hazard policy returns in
    /// CreateHazards.
    /// </summary>
    [SerializeField] private float m_coinMarkerOffsetY;

    [SerializeField] private SkeletonAnimation m_scientistAnimation;
    [SerializeField] private SkeletonAnimation[] m_robotAnimation;
    private const string SCIENTIST_ANIMATION_IDLE = "scientist_crazy_idle";
    private const string SCIENTIST_ANIMATION_MAD = "scientist_crazy_mad";

    private const string ROBOT_ANIMATION_DANCE = "robot_cheering_03";

    [SerializeField] private GameObject[] m_tvSpeedIcons;
    [SerializeField] private tk2dSprite m_throughFlag;
    /// <summary>
    /// Flag colour before the line is crossed; ResetTV restores it, and m_throughFlagToColor is
    /// applied in RoomActionRunner.
    /// </summary>
    [SerializeField] private Color m_throughFlagFromColor = new Color(0,0,0,1);
    [SerializeField] private Color m_throughFlagToColor = new Color(1,1,1,1);
    /// <summary>
    /// The crossing effect is spawned at this transform's position.
    /// </summary>
    [SerializeField] private Transform kTVVFX;

    /// <summary>
    /// Must match the m_actionName of a RoomAction in this room, or RoomActionRunner ignores that
    /// action.
    /// </summary>
    private const string ROOM_ACTION_NAME_CROSSLINE = "CrossLine";

    [SerializeField] private GameObject m_vfxCrossLine;

    [SerializeField] private TriggerToCameraMotion m_cameraMotion;

    private PolicyCreateHazardsWithCoins m_policyCreateHazards;

    /// <summary>
    /// While false, OnTouch and OnRelease return at once, so no jumps happen before the action zone
    /// or after the room is left.
    /// </summary>
    private bool m_isTouchAvailable;

    private bool m_allowSprint;

    protected override void Start()
    {
        base.Start();
    }

    void OnEnable ()
    {
        SwitchTVIcon();
    }

    /// <summary>
    /// Each frame while sprint is allowed, the character is switched to the running state whenever
    /// its current animation is "run".
    /// </summary>
    void Update()
    {
        if (m_allowSprint)
        {
            CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
            
            if (character.GetCurrentAnimation().Equals("run"))
            {
                character.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
            }
        }
    }

    public override void OnEnterRoom()
    {
        base.OnEnterRoom();
        m_allowSprint = true;
    }

    /// <summary>
    /// The power-consuming skill starts here and stops in OnExitActionZone. Room actions cannot
    /// fire until their runner is set here, because Triggering returns while the runner is null.
    /// </summary>
    public override void OnEnterRoomLoad()
    {
        base.OnEnterRoomLoad();

        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            SkillConsumePower skill = character.GetComponentInChildren<SkillConsumePower>();
            if (skill != null)
            {
                skill.StartActive();
            }
        }

        RoomAction[] roomActions = GetComponentsInChildren<RoomAction>();
        foreach (RoomAction roomAction in roomActions)
        {
            roomAction.SetActionRunner(RoomActionRunner);
        }
    }
    
    public override void OnEnterActionZone()
    {
        base.OnEnterActionZone();

        m_isTouchAvailable = true;
        
        // 第一次到达时出现教学提示
        if (!PlayerPrefsX.GetBool("PASS_REWARD_ROOM", false))
        {
            // The flag is saved before the tutorial is shown, so the tutorial appears only on the
            // first arrival for this PlayerPrefs store.
            PlayerPrefsX.SetBool("PASS_REWARD_ROOM", true);
            ShowTeacher();
        }
    }

    public override void OnExitActionZone()
    {
        base.OnExitActionZone();

        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            SkillConsumePower skill = character.GetComponentInChildren<SkillConsumePower>();
            if (skill != null)
            {
                skill.EndActive();
            }
        }

        m_allowSprint = false;
    }

    public override void OnExitRoom()
    {
        base.OnExitRoom();        
        
        m_isTouchAvailable = false;
    }

    /// <summary>
    /// Only the CrossLine action is handled, and others are ignored. A RoomAction latches after
    /// firing, so this runs once per crossing until Reset.
    /// </summary>
    private void RoomActionRunner(RoomAction roomAction)
    {
        if (roomAction.ActionName.Equals(ROOM_ACTION_NAME_CROSSLINE))
        {
            if (m_scientistAnimation)
            {
                m_scientistAnimation.state.SetAnimation(0, SCIENTIST_ANIMATION_MAD, true);
            }

            if (m_throughFlag)
            {
                m_throughFlag.color = m_throughFlagToColor;
            }

            if (m_robotAnimation != null)
            {
                for (int i = 0; i < m_robotAnimation.Length; ++i)
                {
                    m_robotAnimation[i].state.SetAnimation(0, ROBOT_ANIMATION_DANCE, true);
                }
            }

            SwitchBGM();

            // Plays the crossing effect at the TV effect anchor.
            Helper.LoadVFX(m_vfxCrossLine, kTVVFX.position);
        }
    }

    // 显示当前第几组
    private void SwitchTVIcon()
    {
        // The icon index is the transition-room count minus one, clamped to 0..2. A count of 1
        // gives 0, 3 gives 2, 5 is clamped to 2, and 0 gives -1, clamped to 0. Only the icon at
        // that index is active, and null entries are skipped.
        if (m_tvSpeedIcons != null)
        {
            int loadedCount = SingletonBehaviour<RoomLoader>.Instance().GetTransitionRoomLoadedCount() - 1;
            if (loadedCount < 0)
            {
                loadedCount = 0;
            }
            if (loadedCount > 2)
            {
                loadedCount = 2;
            }
            for (int i = 0; i < m_tvSpeedIcons.Length; ++i)
            {
                if(m_tvSpeedIcons[i] == null)
                {
                    continue;
                }

                m_tvSpeedIcons[i].SetActive(loadedCount == i);
            }    
        }
    }

    private void SwitchBGM()
    {
        // A count of 1 plays speed-2 music, 2 plays speed-3, and any other count, including 0,
        // plays speed-4. This is the same split OnSetDifficulty uses.
        if (SingletonBehaviour<RoomLoader>.Instance().GetTransitionRoomLoadedCount() == 1)
        {
            SingletonBehaviour<GameController>.Instance().PlaySound(cfgSounds.SoundID.BGM_SPEED_2, true);
        }
        else if (SingletonBehaviour<RoomLoader>.Instance().GetTransitionRoomLoadedCount() == 2)
        {
            SingletonBehaviour<GameController>.Instance().PlaySound(cfgSounds.SoundID.BGM_SPEED_3, true);
        }
        else
        {
            SingletonBehaviour<GameController>.Instance().PlaySound(cfgSounds.SoundID.BGM_SPEED_4, true);
        }

        // Also plays the camera effect from the active room's difficulty curve data, when that
        // room and its data exist.
        RoomBase activeRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as RoomBase;
        if (activeRoom)
        {
            DifficultyCurve.Data curveData = activeRoom.GetDifficultyCurveData();
            if (curveData != null)
            {
                Helper.GetGameController().PlayCameraVfx(curveData.m_vfx);
            }
        }
    }

    public override void OnTouch(Vector3 position)
    {
        if (!m_isTouchAvailable)
        {
            return;
        }

        // 跳的问题
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            // BeginClick is called before the jump so that the tutorial click starts on the same
            // touch.
            BeginClick();

            character.Jump();
        }
    }

    public override void OnRelease(Vector3 position)
    {
        if (!m_isTouchAvailable)
        {
            return;
        }

        // 让角色停止上升
        CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if (character)
        {
            character.StopJump ();
        }

        // Each release stops the rising jump and ends the tutorial prompt.
        EndTeach();
    }

    /// <summary>
    /// The difficulty comes only from the transition-room count: 1 is easy, 2 is medium and any
    /// other count is hard.
    /// </summary>
    protected override void OnSetDifficulty(Difficulty difficulty)
    {
        if (SingletonBehaviour<RoomLoader>.Instance().GetTransitionRoomLoadedCount() == 1)
        {
            m_difficulty = m_easy;
        }
        else if(SingletonBehaviour<RoomLoader>.Instance().GetTransitionRoomLoadedCount() == 2)
        {
            m_difficulty = m_medium;
        }
        else
        {
            m_difficulty = m_hard;          
        }            
    }

    protected override void LoadHazards(Difficulty difficulty)
    {
        // Hazards appear over several frames, so m_hazardGameObjects keeps filling after this call
        // returns.
        StartCoroutine(CreateHazardAsync());
    }

	/// <summary>
	/// Starting at the action zone's entry x, one copy of the difficulty's HazardCreater is placed
	/// at each step until x reaches the end x. For a start of 0, an end of 30 and steps of 10,
	/// creators go at 0, 10 and 20. Copies are made 0.1 seconds apart, and coins are generated only
	/// after the loop ends.
	/// </summary>
	private IEnumerator CreateHazardAsync()
	{		
		// create coins
		m_policyCreateHazards = gameObject.GetComponent<PolicyCreateHazardsWithCoins>();
		if (m_policyCreateHazards)
		{		
			// The policy is told the zone's end x and the rightward direction before any
			// CreateHazards call uses it.
			m_policyCreateHazards.Init(m_colliderActionZoneEnd.position.x, Direction.RIGHT);
		}

        // y and z come from the template creator, and only x is moved to the zone entry.
        Vector3 posSpawnLaser = m_difficulty.HazardCreater.transform.position;
		posSpawnLaser.x = m_colliderActionZoneIn.position.x;
		
		while (posSpawnLaser.x < m_colliderActionZoneEnd.position.x)
		{			
            GameObject hazardCreaterObj = Instantiate(m_difficulty.HazardCreater) as GameObject;
            hazardCreaterObj.transform.SetParent(transform);
            hazardCreaterObj.transform.position = posSpawnLaser;
            hazardCreaterObj.SetActive(true);

            HazardCreater hazardCreater = hazardCreaterObj.GetComponent<HazardCreater>();
            float nextPositionX = CreateHazards(hazardCreater, m_difficulty.Distance.RandomBetween());            

            posSpawnLaser.x += nextPositionX;

            m_hazardGameObjects.Add(hazardCreaterObj);
            
            yield return new WaitForSeconds(0.1f);
		}

        GenerateCoins();        
    }

    /// <summary>
    /// Without a policy, the random distance is returned unchanged and no coins are adjusted. With
    /// one, the policy's step and coin rows are used, and only coins tagged "CoinMarker" are raised
    /// by m_coinMarkerOffsetY.
    /// </summary>
    private float CreateHazards(HazardCreater creater, float distanceNextX)
    {
        float nextPositionX = distanceNextX;

        Transform[] eachRowCoins = null;
        if (m_policyCreateHazards)
        {
           nextPositionX = m_policyCreateHazards.CreateHazards(creater, distanceNextX, out eachRowCoins);
        }

        if (eachRowCoins == null)
        {
            return nextPositionX;
        }

        foreach (Transform coin in eachRowCoins)
        {
            if (coin.gameObject.CompareTag("CoinMarker"))
            {
                Vector3 coinPos = coin.position;
                coinPos.y += m_coinMarkerOffsetY;
                coin.position = coinPos;
            }
        }

        return nextPositionX;
    }

    public override void Reset()
    {
        base.Reset();

        // The scientist goes back to the idle animation without looping, then the robots' dance
        // animation, TV icons, flag colour and touch input are reset.
        if (m_scientistAnimation && m_scientistAnimation.state != null)
        {
            m_scientistAnimation.state.SetAnimation(0, SCIENTIST_ANIMATION_IDLE, false);
        }

        if (m_robotAnimation != null)
        {
            for (int i = 0; i < m_robotAnimation.Length; ++i)
            {
                m_robotAnimation[i].state.SetAnimation(0, ROBOT_ANIMATION_DANCE, true);
            }
        }
        
        ResetTV();
        m_isTouchAvailable = false;
    }

    private void ResetTV()
    {
        if (m_tvSpeedIcons != null)
        {
            for (int i = 0; i < m_tvSpeedIcons.Length; ++i)
            {
                m_tvSpeedIcons[i].SetActive(false);
            }
        }

        if (m_throughFlag)
        {
            m_throughFlag.color = m_throughFlagFromColor;
        }
    }

    public override int GetRoomID()
    {
        // Returns a fixed 0, bypassing the base class's check for a missing ID.
        return 0;
    }
}
