/*
 * Runs one play session as a single shared MonoBehaviour: it starts the main room, tracks score
 * and the game state, and drives revives and death effects. Each frame, Update turns character
 * movement into score, picks which AudioListener is live, moves any revive state forward and runs
 * the death slow motion. RoomLoader calls OnEnterRoom, OnExitRoom and the action-zone hooks as the
 * character crosses rooms, and the EnterRoom coroutine paces each room's loading. Startup runs
 * Begin, then GameBegin, then OnLoadMainRoomComplete; PlayAgain tears the session down and runs
 * Init and GameBegin again. The class shares Time.timeScale, the global music AudioSource and the
 * target frame rate with the rest of the game.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine.Apple.ReplayKit;

/// <summary>
/// Init must run before AddScores, StartLoading or StopLoading, because those use the subjects that
/// Init fetches from SubjectManager.
/// </summary>
public class GameController : SingletonBehaviour<GameController>
{
	public delegate void LoadCharacterInMainRoomDelegate(CharacterManager.CharacterInfo info);
	public event LoadCharacterInMainRoomDelegate OnLoadCharacterInMainRoom;
	public bool IsCameraPositionSyncWithCharacter = false;
	public bool IsCharacterInvincible = false;
	/// <summary>
	/// Captured by ResetCamera the first time it still holds Vector3.zero, so a camera placed
	/// exactly at the origin is captured again later. Update pins the camera here while the state
	/// is INVALID, and ResetCamera(true) moves it back here.
	/// </summary>
	protected Vector3 m_cameraInitPoisition = Vector3.zero;
	/// <summary>
	/// OnGameStateChanged reads this on GAMEOVER: when it is true, no revive or game-over screen is
	/// loaded and only mission rewards are checked. Init clears it for each new run.
	/// </summary>
	public bool revivedUseCoinOrAD = false;

	public int GachaCharIndex;
	public bool IsNewGachaChar = false;
	public GachaResultType gachaCharResult = GachaResultType.NONE;
	public int GachaRoomIndex;
	public bool IsNewGachaRoom = false;
	[HideInInspector]
	public int IsFirstWakeUpChar = 0;
	protected Transform m_cameraVfx;

	/// <summary>
	/// Normal play goes INIT, PLAYING, then GAMEOVER. The REVIVE_* states are picked up by
	/// UpdateRevive each frame and end in PLAYING. PAUSE stops time, while COMMON_PAUSE only lowers
	/// the frame rate.
	/// </summary>
	public enum eGameState
	{
		INVALID,
		INIT,
		PLAYING,
		PAUSE,
		COMMON_PAUSE,
		REVIVE_FOR_NORMAL,
		REVIVE_FOR_NORMAL_WAITING,
		REVIVE_FOR_NORMAL_FINISHED,
		REVIVE_FOR_TUTORIAL,
		REWIND_FOR_TUTORIAL_FINISHED,
		REVIVE_FOR_SKILL,
		REVIVE_FOR_REAPER,
		GAMEOVER,
	}

	/// <summary>
	/// Time scale saved when entering PAUSE and put back when leaving it, so a slow motion or
	/// difficulty speed survives a pause.
	/// </summary>
	private float m_lastTimeScale = Time.timeScale;
	/// <summary>
	/// Only SetGameState writes this, and only on a real change. UpdateRevive and the tutorial
	/// click handlers write m_currentGameState directly, so those moves leave this field alone and
	/// skip OnGameStateChanged, the battery-saving switch and the music pick.
	/// </summary>
	private eGameState m_lastGameState = eGameState.INVALID;
	private eGameState m_currentGameState = eGameState.INVALID;
	private Camera m_mainCamera;
	private CharacterBase m_character = null;
	/// <summary>
	/// The dead character kept during a revive. ReviveGame parks it hidden at the tail room, and
	/// each UpdateRevive branch that returns to PLAYING destroys it.
	/// </summary>
	private CharacterBase m_oldCharacter = null;
	private KAI _kai = null;
	/// <summary>
	/// Current score in whole distance units, never below zero.
	/// </summary>
	private int m_distance = 0;
	/// <summary>
	/// Score when the active room was entered; ResetScoresEnterRoom restores it.
	/// </summary>
	private int m_distanceOnEnterRoom = 0;
	/// <summary>
	/// Score restore point for a second tutorial retry in the same room.
	/// </summary>
	private int m_distanceLastReset = 0;
	/// <summary>
	/// Number of unlocked rooms plus any SkillScoreMultiple bonus on the character, rebuilt by
	/// RefreshScoreMultiple.
	/// </summary>
	private int m_scoreMultiple = 0;
	private int m_levelCoinCount = 0;
	private float m_lastCharacterPositionX = 0.0f;
	/// <summary>
	/// Fractional part of the movement not yet turned into score, always kept below 1 by
	/// CalculateDistance.
	/// </summary>
	private float m_deltaCharacterDistance = 0.0f;
	private float m_lastCharacterPositionY = 0.0f;
	/// <summary>
	/// Ordinary rooms entered this run. Init adds it to the stored total and then zeroes it.
	/// </summary>
	private int m_enteredRoomCount = 0;
	/// <summary>
	/// Objects handed to RecycleBin; Reset destroys them all on the next Init.
	/// </summary>
	protected List<GameObject> m_hazardGameObjects = new List<GameObject>();
	private LoadingSubject m_loadingSubject;
	private LoadingCompletedSubject m_loadingCompletedSubject;
	/// <summary>
	/// Nesting depth of StartLoading and StopLoading calls. The loading UI is requested only on the
	/// step from zero and released only on the return to zero.
	/// </summary>
	private int m_loadingMuteCount = 0;
	private Subject m_scoreChangedSubject;
	private cfgDeathEffects.sDeathEffectParams _deathEffectParams;
	/// <summary>
	/// Slow-motion state for death effects: _slowmo enables UpdateDeathEffect, the two timers count
	/// the delay and the length, and _slowmoApplied stops a no-delay effect from scaling time more
	/// than once.
	/// </summary>
	private bool _slowmo = false;
	private float _slowmodelayTimer = 0.0f;
	private float _slowmolengthTimer = 0.0f;
	private bool _slowmoApplied = false;
	private GameObject m_speedTrailVFX;
	private UIScientistBottomMessage m_uiScientistMessageForRewindTutorial = null;
	private UITeachInRoom m_uiTeachInRoom = null;
	/// <summary>
	/// When false, entering PLAYING keeps whatever music is playing instead of picking a random
	/// track.
	/// </summary>
	private bool m_isUseRandomBGM = true;

	/// <summary>
	/// Invoked around every room-asset load this class starts: Start before LoadRoomAssets, Over
	/// inside its completion callback.
	/// </summary>
	public System.Action onRoomLoadStart;
	public System.Action onRoomLoadOver;

	public delegate void DelegateOnGameStart();
	public event DelegateOnGameStart EventGameStart;
	public delegate void DelegateOnGameResume();
	public event DelegateOnGameResume EventGameResume;
	public delegate void DelegateOnMainroomLoaded();
	public event DelegateOnGameResume EventMainroomLoaded;
	/// <summary>
	/// Seconds left before a delayed death slow motion begins, counted in unscaled time.
	/// </summary>
	public float SlowDelayTime{
		get {
			return _slowmodelayTimer;
		}
	}
	/// <summary>
	/// Normal-revive timing: the Time.time the revive began, and whether the room's revive
	/// animation has been started yet.
	/// </summary>
	private float lastNormalReviveTime = 0.0f;
	private bool startReviveAnimation = false;
	/// <summary>
	/// Set by ReviveGameForTutorial so that UpdateRevive runs the tutorial setup once.
	/// </summary>
	private bool startTutorialRevive = false;

	/// <summary>
	/// Resets the session for a new run. Call it before GameBegin, as PlayAgain does. It always
	/// returns true.
	/// </summary>
	public bool Init()
	{
		SortingLayerName.ResetSortingLayerNameParallax ();

		Reset();

		m_lastGameState = eGameState.INVALID;
		m_currentGameState = eGameState.INVALID;
		m_character = null;

		m_distance = 0;
		m_levelCoinCount = 0;

		// Folds this run's room count into the stored total under "data_enter_rooms" and sends the
		// new total to the TOTAL_ROOMS leaderboard. For example, a stored 40 plus 7 rooms this run
		// stores and reports 47.
		int oldEnterRoomCount = PlayerPrefsX.GetInt("data_enter_rooms");
		int newEnterRoomCount = oldEnterRoomCount + m_enteredRoomCount;
		PlayerPrefsX.SetInt("data_enter_rooms", newEnterRoomCount);
		Yodo1ManagerAndroid.UpdateLeaderboardsScore(Yodo1ManagerAndroid.LeaderBoardType.TOTAL_ROOMS, newEnterRoomCount);
		m_enteredRoomCount = 0;

		revivedUseCoinOrAD = false;

		m_isUseRandomBGM = true;

		m_loadingSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<LoadingSubject>();
		// The loading screen is loaded only after the intro screen is over, so a StartLoading call
		// during the intro does not cover it.
		m_loadingSubject.OnNotify +=delegate() {
			if (UIIntroScreen.IsOver) {
				SingletonBehaviour<UIManager>.Instance().LoadUI("UILoading");
			}

		};

		m_loadingCompletedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<LoadingCompletedSubject>();
		m_loadingCompletedSubject.OnNotify +=delegate() {
			SingletonBehaviour<UIManager>.Instance().DestroyUI("UILoading", false);

		};
		// Clears the loading depth so that the first StartLoading of the run requests the screen
		// again.
		m_loadingMuteCount = 0;

		m_scoreChangedSubject = SingletonBehaviour<SubjectManager>.Instance().GetSubject<ScoreChangedSubject>();

		// Puts time scale and music pitch back to normal after any difficulty speed-up or slow
		// motion left over from the last run.
		SetGameSpeedUp(1.0f, 1.0f);

		HideScientistMessageForRewindTutorial();

		return true;
	}

	/// <summary>
	/// Adds or removes coins from the level tally and clamps it at zero, so removing 5 from 3
	/// leaves 0.
	/// </summary>
	public void AddLevelCoinCount(int count)
	{
		m_levelCoinCount += count;
		if (m_levelCoinCount < 0) {
			m_levelCoinCount = 0;
		}
	}

	/// <summary>
	/// Reads the coin total kept by Helper.
	/// </summary>
	public int GetLevelCoinCount()
	{
		return Helper.GetGoldCoinsInGame();
	}

	/// <summary>
	/// Puts the in-game coins back to what CoinsInGame recorded when the active room was entered.
	/// </summary>
	public void ResetCoinsEnterRoom()
	{
		CoinsInGame cic = Singleton<CoinsInGame>.Instance();
		if (cic != null) {
			cic.ResetCoinsToEnterRoom();
		}
	}

	/// <summary>
	/// Rolls the score back to its value on room entry and makes that the restore point for
	/// ResetScoresLastReset. AddScores(0) then broadcasts the new score without changing it.
	/// </summary>
	public void ResetScoresEnterRoom()
	{
		m_distance = m_distanceOnEnterRoom;
		m_distanceLastReset = m_distance;
		AddScores(0);
	}

	public void ResetScoresLastReset()
	{
		m_distance = m_distanceLastReset;
		AddScores(0);
	}

	/// <summary>
	/// Every change to the score goes through here: the score is clamped at zero,
	/// ScoreChangedSubject is notified, and a PE_SCORE player event carries the new total.
	/// </summary>
	public void AddScores(int distance)
	{
		m_distance += distance;
		if (m_distance < 0) {
			m_distance = 0;
		}
        m_scoreChangedSubject.Notify ();
        PlayerEventParam pe = new PlayerEventParam ();
		pe.pe = RoDPlayerEvent.PE_SCORE;
		pe.paramN = m_distance;
		Singleton<PlayerEventMgr>.Instance ().SendEvent(pe);
	}

	public int GetDistance()
	{
		return m_distance;
	}

	/// <summary>
	/// Multiplier equals unlocked rooms plus the skill bonus, so 5 unlocked rooms and an
	/// AppendMultiple of 2 give 7. It is rebuilt each time a character is loaded in the main room.
	/// </summary>
	private void RefreshScoreMultiple()
	{
		m_scoreMultiple = Helper.GetRoomManager().GetUnlockedCount();
		if (m_character != null) {
			SkillScoreMultiple skillScoreMultiple = m_character.GetComponent<SkillScoreMultiple>();
			if (skillScoreMultiple != null) {
				m_scoreMultiple += skillScoreMultiple.AppendMultiple;
			}
		}
	}

	public int GetScoreMultiple()
	{
		return m_scoreMultiple;
	}

	/// <summary>
	/// Turns character movement into score, only while PLAYING and while the character is alive.
	/// Moves under 1 unit leave the stored last position alone, so slow movement builds up until
	/// the gap reaches 1.
	/// </summary>
	private void CalculateDistance()
	{
		if (m_currentGameState != eGameState.PLAYING) {
			return;
		}

		if (m_character != null && !m_character.IsDead()) {
			bool useY = false;
			Rigidbody2D rigidbody = m_character.CRigidbody;
			if (rigidbody != null) {
				// Motion counts on the vertical axis only when horizontal velocity is exactly zero
				// and vertical velocity is not, as in a straight climb or fall.
				if (rigidbody.velocity.x.Equals(0.0f) && !rigidbody.velocity.y.Equals(0.0f)) {
					useY = true;
				}
			}
			
			float position = 0.0f;
			float deltaPosition = 0.0f;
			if (useY) {
				position = m_character.transform.position.y;
				// The absolute Y value is used, so moving down below zero also adds distance.
				if (position < 0.0f) {
					position = - position;
				}
				deltaPosition = position - m_lastCharacterPositionY;
			} else {
				position = m_character.transform.position.x;
				deltaPosition = position - m_lastCharacterPositionX;
			}

			if (deltaPosition < 0.0f) {
				deltaPosition = -deltaPosition;
			}
			// Example: last X 10.0 and X now 11.6 give a delta of 1.6, which adds 1 to the score
			// and keeps 0.6. At 12.7 the delta is 1.1, the pool reaches 1.7, 1 more is added and
			// 0.7 is kept.
			if (deltaPosition >= 1.0f) {
				if (useY) {
					m_lastCharacterPositionY = position;
				} else {
					m_lastCharacterPositionX = position;
				}
				m_deltaCharacterDistance += deltaPosition;
				int distance = (int)m_deltaCharacterDistance;
				m_deltaCharacterDistance -= distance;

				AddScores(distance);
			}
		}
	}

	/// <summary>
	/// Order each frame: hold the camera while INVALID, add score, choose the audio listener, step
	/// revive states, step slow motion.
	/// </summary>
	public void Update()
	{

		if (m_currentGameState==eGameState.INVALID && m_mainCamera)
		{
			m_mainCamera.transform.position = m_cameraInitPoisition;
		}

		CalculateDistance();
		UpdateAudioListener ();
		UpdateRevive();
		UpdateDeathEffect();
	}

	/// <summary>
	/// Exactly one listener is enabled: the camera's when no live, active character exists,
	/// otherwise the character's.
	/// </summary>
	private void UpdateAudioListener()
	{
		if (m_character == null || m_character.IsDead () || ! m_character.gameObject.activeInHierarchy) {
			EnableCameraAudioListener (true);
			EnableCharacterAudioListener (false);
		} else {
			EnableCameraAudioListener (false);
			EnableCharacterAudioListener (true);
		}
	}

	private AudioListener m_cameraAudioListener;
	/// <summary>
	/// The camera listener is looked up once and cached, so Camera.main must have an AudioListener
	/// on the first call.
	/// </summary>
	private void EnableCameraAudioListener(bool enabled)
	{
		if (m_cameraAudioListener == null) {
			m_cameraAudioListener = Camera.main.GetComponent<AudioListener> ();
		}
		m_cameraAudioListener.enabled = enabled;
	}

	private void EnableCharacterAudioListener(bool enabled)
	{
		if (m_character == null) {
			return;
		}
		AudioListener characterAudioListener = m_character.GetComponent<AudioListener> ();
		if (characterAudioListener != null) {
			characterAudioListener.enabled = enabled;
		}
	}

	/// <summary>
	/// Steps each revive state. Normal revives pass through WAITING and FINISHED over several
	/// frames. The tutorial revive waits for a popup click, the skill revive lasts until the
	/// character reaches the room, and the reaper revive ends in one frame.
	/// </summary>
	private void UpdateRevive()
	{
		// Leaves the current room and places the new character 1 unit above the next room before
		// the revive animation starts.
		if (m_currentGameState == eGameState.REVIVE_FOR_NORMAL) {
			m_currentGameState = eGameState.REVIVE_FOR_NORMAL_WAITING;
			
			GetActiveRoom().OnExitRoom();
			Room nextRoom = GetNextRoom();
			Vector3 characterPosition = nextRoom.transform.position + Vector3.up * 1.0f;
			m_character.transform.position = characterPosition;
			lastNormalReviveTime = Time.time;
			startReviveAnimation = false;
		}

		if (m_currentGameState == eGameState.REVIVE_FOR_NORMAL_WAITING) {
			if(startReviveAnimation == false)
			{
				Room nextRoom = GetNextRoom();
				TransformRoom kTransformRoom = nextRoom.GetComponentInChildren<TransformRoom>();
				if (kTransformRoom != null) {
					kTransformRoom.StartReviveAnimation();
					kTransformRoom.SetStatus(TransformRoom.RoomStatus.Revive);
				}
				startReviveAnimation = true;
				CameraFollow.Shake(CameraFollow.eShakeType.SHAKE_REVIVE);
			}
			// Time.time is scaled, so this 2.5 second wait stretches while the difficulty speed is
			// below 1.
			if(Time.time > (lastNormalReviveTime + 2.5f))
			{
				Room nextRoom = GetNextRoom();
				TransformRoom kTransformRoom = nextRoom.GetComponentInChildren<TransformRoom>();
				if (kTransformRoom != null) {
					kTransformRoom.PlayReviveVFX();
				}
				m_currentGameState = eGameState.REVIVE_FOR_NORMAL_FINISHED;
			}
		} else if (m_currentGameState == eGameState.REVIVE_FOR_NORMAL_FINISHED) {
			// Ends every normal or tutorial revive: shows the character, makes it dynamic with
			// colliders on, runs it, destroys the old body and enables pause again.
			m_currentGameState = eGameState.PLAYING;

			ShowCharacter(true);
			SetCharacterKinematicAndEnableCollider(m_character, false, true);
			m_character.SetState(CharacterBase.eCharacterState.STATE_RUNNING);

			if (m_oldCharacter != null) {
				Destroy(m_oldCharacter.gameObject);
				m_oldCharacter = null;
			}

			UIInfo info = SingletonBehaviour<UIManager>.Instance().InfoUI();
			if(info != null)
			{
				info.EnablePause();
			}
			
		} else if (m_currentGameState == eGameState.REVIVE_FOR_TUTORIAL && startTutorialRevive) {
			// The setup runs once; the state stays until the popup is clicked.
			startTutorialRevive = false;
			// Takes back one room count, because EnterRoom adds one each time an ordinary room is
			// entered, so the retried room is not counted twice when entered again.
			m_enteredRoomCount--;
			SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();
			Vector3 characterPosition = GetActiveRoom().transform.position + Vector3.up * 1.0f;
			m_character.transform.position = characterPosition;
			ShowCharacter(true);

			if (m_uiScientistMessageForRewindTutorial) {
				m_uiScientistMessageForRewindTutorial.OnClick =delegate() {
					HideScientistMessageForRewindTutorial();
					m_currentGameState = eGameState.REVIVE_FOR_NORMAL_FINISHED;
				};
			}
			if (m_uiTeachInRoom) {
				m_uiTeachInRoom.OnClick =delegate() {
					HideUITeachInRoom();
					m_currentGameState = eGameState.REVIVE_FOR_NORMAL_FINISHED;
				};
			}

		} else if (m_currentGameState == eGameState.REWIND_FOR_TUTORIAL_FINISHED) {
			// Runs every frame while in this state, holding the character still and floating, with
			// its hat placed on the tail room.
			m_character.SetState(CharacterBase.eCharacterState.STATE_IDLE);
			m_character.SetAnimation("float", true);
			m_character.CRigidbody.velocity = Vector2.zero;
			SetCharacterHeadToPosition(m_character, GetTailRoom().transform.position);
		} else if (m_currentGameState == eGameState.REVIVE_FOR_SKILL) {
			// The new character flies to the active room at 20 units per second. For example, a
			// distance of 10 takes 0.5 seconds of scaled time.
			Vector3 startPosition = GetActiveRoom ().transform.position;
			if (Vector3.Distance (m_character.transform.position, startPosition) > 0.01f) {
				m_character.transform.position = Vector3.MoveTowards (m_character.transform.position, startPosition, 20.0f * Time.deltaTime);
				if (m_speedTrailVFX) {
					m_speedTrailVFX.transform.position = Camera.main.transform.position;
				}
			} else {
				// Arrival is any distance within 0.01. The room is then reloaded and the character
				// is placed 1 unit above it.
				m_currentGameState = eGameState.PLAYING;
				m_enteredRoomCount--;
				SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();
				startPosition = GetActiveRoom().transform.position;
				m_character.transform.position = startPosition + Vector3.up * 1.0f;
				ShowCharacter(true);
				SetCharacterKinematicAndEnableCollider(m_character, false, true);

				SkillRevive skill = m_character.GetComponent<SkillRevive>();
				SkillRevive oldSkill = (m_oldCharacter == null) ? null : m_oldCharacter.GetComponent<SkillRevive>();
				// The STATE_REVIVE path runs only when both the new and the old body carry
				// SkillRevive and the old one is still reviving; otherwise the character simply
				// runs.
				if (skill && oldSkill && oldSkill.IsReveving()) {
					m_character.SetState(CharacterBase.eCharacterState.STATE_REVIVE);
					skill.RewindFinish();
					skill.SetUsed();
					
					UIInfo info = SingletonBehaviour<UIManager>.Instance().InfoUI();
					if(info != null)
					{
						info.EnablePause();
					}

				} else {
					m_character.SetState(CharacterBase.eCharacterState.STATE_RUNNING);
				}

				// The trail stops emitting now and is destroyed one second later, so particles
				// already out can fade.
				if (m_speedTrailVFX) {
					Destroy(m_speedTrailVFX, 1.0f);
					m_speedTrailVFX.GetComponent<ParticleSystem>().Stop();
					m_speedTrailVFX = null;
				}

				if (m_oldCharacter != null) {
					Destroy(m_oldCharacter.gameObject);
					m_oldCharacter = null;
				}
			}

		} else if (m_currentGameState == eGameState.REVIVE_FOR_REAPER) {
			// Finishes in a single frame. Rooms that carry BasementArtCollection place the
			// character at the room's position; other rooms place it 3 units to the right.
			m_currentGameState = eGameState.PLAYING;
			m_enteredRoomCount--;
			SingletonBehaviour<RoomLoader>.Instance().ReloadActiveRoom();
			Vector3 characterPosition;
			Room currentRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom();
			if (currentRoom.GetComponent<BasementArtCollection>() != null) {
				characterPosition = GetActiveRoom().transform.position;
			}
			else {
				characterPosition = GetActiveRoom().transform.position + Vector3.right * 3.0f;
			}
			m_character.transform.position = characterPosition;
			ShowCharacter(true);
			SetCharacterKinematicAndEnableCollider(m_character, false, true);

			// Uses m_oldCharacter without a null check, so this state expects ReviveGame to have
			// just set it.
			Skill72ChangeFake oldSkill = m_oldCharacter.GetComponent<Skill72ChangeFake>();
			if (oldSkill)
			{
				oldSkill.TransferFakeSign(m_character);
			}
			
			SkillRevive skill = m_character.GetComponent<SkillRevive>();
			if (skill) {
				m_character.SetState(CharacterBase.eCharacterState.STATE_REVIVE);
				skill.RewindFinish();
			}

			if (m_oldCharacter != null) {
				Destroy(m_oldCharacter.gameObject);
				m_oldCharacter = null;
			}
		}
	}

	/// <summary>
	/// Runs the death slow motion. After an optional delay in unscaled time, time scale is
	/// multiplied by the ratio. When the length runs out it is divided back, and SetGameSpeedUp
	/// then sets it to 1.0.
	/// </summary>
	private void UpdateDeathEffect()
	{
		if (_slowmo)
		{
			if (_deathEffectParams.slowmoDelay > 0.0f)
			{
				if (_slowmodelayTimer > 0.0f)
				{
					_slowmodelayTimer -= Time.unscaledDeltaTime;
					if (_slowmodelayTimer <= 0.0f)
					{
						if (_deathEffectParams.slowmoLength > 0.0f && _deathEffectParams.slowmoRatio > 0.0f)
						{
							// For example, a ratio of 0.25 with time scale 1 gives 0.25, and
							// dividing by the same ratio at the end gives 1 again.
							Time.timeScale *= _deathEffectParams.slowmoRatio;
							_slowmolengthTimer = _deathEffectParams.slowmoLength;
						}
					}
				}
			}
			else
			{
				// With no delay the timer starts at zero or below, so this branch runs on every
				// frame while _slowmo is set. The ratio is applied on the first of those frames
				// only, so the length timer below can run out.
				if (_slowmodelayTimer <= 0.0f && !_slowmoApplied)
				{
					if (_deathEffectParams.slowmoLength > 0.0f && _deathEffectParams.slowmoRatio > 0.0f)
					{
						Time.timeScale *= _deathEffectParams.slowmoRatio;
						_slowmolengthTimer = _deathEffectParams.slowmoLength;
						_slowmoApplied = true;
						
						Debug.Log("GameController, Update-2, Set Time Scale: " + Time.timeScale);
					}
				}
			}

			if (_deathEffectParams.slowmoLength > 0.0f && _slowmodelayTimer <= 0.0f)
			{
				if (_slowmolengthTimer > 0.0f)
				{
					// Dividing the scaled delta by the time scale counts the length in real
					// seconds. At scale 0.25 a scaled delta of 0.004 counts as 0.016.
					_slowmolengthTimer -= Time.deltaTime / Time.timeScale;
					if (_slowmolengthTimer <= 0.0f)
					{
						if (_deathEffectParams.slowmoRatio > 0.0f)
						{
							Time.timeScale /= _deathEffectParams.slowmoRatio;
						}
						_slowmo = false;
						
						// Ends with the default speed of 1.0 and pitch 1.0, not the room's
						// difficulty speed.
						this.SetGameSpeedUp();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Cached target resolution. Zero means it has not been computed, or that no downscale was
	/// needed.
	/// </summary>
	private int scaleWidth = 0;
	private int scaleHeight = 0;

	/// <summary>
	/// Widens or heightens the 960x640 design size to the device aspect and applies it only when it
	/// is smaller than the screen. Example: 2436x1125 has aspect about 2.165, above 1.5, so the
	/// width becomes ceil(640 * 2.165) = 1386. 1386/2436 is below 1, so 1386x640 is stored.
	/// </summary>
	public void SetDesignContentScale()
	{

		if (scaleWidth == 0 && scaleHeight == 0) 
		{
			int w = Screen.currentResolution.width;
			int h = Screen.currentResolution.height;
			
			int designW = 960;
			int designH = 640;
			
			float screenAspect = (float)designW / (float)designH;
			float deviceAspect = (float)w / (float)h;
			
			if (screenAspect < deviceAspect) 
			{
				designW = Mathf.CeilToInt(designH * deviceAspect);
			} 
			else if(screenAspect > deviceAspect)
			{
				designH = Mathf.FloorToInt(designW / deviceAspect);
			}
			
			float screenChange = (float)designW / (float)w;
			if (screenChange < 1) 
			{
				scaleWidth =  designW;
				scaleHeight = designH;
			}
		}

		if (scaleWidth > 0 && scaleHeight > 0) 
		{
			// Each call moves the stored width by one, up if it is even and down if it is odd, so
			// 1386 is applied as 1387 and the next call applies 1386.
			if(scaleWidth%2 == 0)
			{
				scaleWidth++;
			}
			else
			{
				scaleWidth--;
			}
			Screen.SetResolution (scaleWidth, scaleHeight, true);
		}
	}

	/// <summary>
	/// First launch with the tutorial active shows the comic; its completion marks the comic done
	/// and calls Begin again, which then takes the intro path.
	/// </summary>
	public void Begin()
	{
		if (SingletonBehaviour<TutorialManager>.Instance ().IsActive () && !SingletonBehaviour<TutorialManager>.Instance ().IsTutorialFinished(TutorialManager.eEventSequence.COMIC_STRIP)) {
			UnityEngine.GameObject comicgo = SingletonBehaviour<UIManager>.Instance().LoadUI("UIComic");
			if (comicgo) {
				UIComic comic = comicgo.GetComponent<UIComic>();
				if (comic) {
					comic.onComplete = OnComicComplete;	
				}
			}
		} else {
			SingletonBehaviour<UIManager>.Instance ().LoadUI ("UI/UIIntroScreen");
			// Starts the game one frame's scaled delta later, after the intro screen has been
			// loaded.
			Invoke ("GameBegin", Time.deltaTime);
		}
	}

	void OnComicComplete ()
	{
		SingletonBehaviour<TutorialManager>.Instance ().SetTutorialFinished (TutorialManager.eEventSequence.COMIC_STRIP, true);
		Begin();
	}

	/// <summary>
	/// Loads the main, info and loading UI, starts the async main-room load and stops the camera's
	/// audio clip. The rest of the setup continues in OnLoadMainRoomComplete.
	/// </summary>
	void GameBegin()
	{

		SetDesignContentScale ();
		SingletonBehaviour<UIManager>.Instance().LoadUI("UIMain");
		SingletonBehaviour<UIManager>.Instance().LoadUI("UIInfo");
		SingletonBehaviour<UIManager>.Instance().LoadUI("UILoading");
		SingletonBehaviour<RoomLoader>.Instance().LoadMainRoomAsync(new RoomLoader.LoadCompletedCallback(OnLoadMainRoomComplete));
		
		Helper.ResetCoinsInGame();
		InitAudio();
	}

	private void InitAudio() {
		Camera cam = Camera.main;

		if (cam)
		{
			AudioSource audioSource = cam.GetComponent<AudioSource>();
			if(audioSource != null)
			{
				audioSource.clip = null;
				audioSource.Stop();
			}
		}
	}

	/// <summary>
	/// Makes the main room active, attaches the camera and spawns the last selected character, or a
	/// random available one when that index is 0. It then enters INIT, plays the main music and
	/// preloads room assets before loading the next room.
	/// </summary>
	private void OnLoadMainRoomComplete()
	{
		MainRoom mainRoom = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom();
		mainRoom.m_charsScroll.ScrollMoveIn();
		SingletonBehaviour<RoomLoader>.Instance().SetActiveRoom(mainRoom);
		SingletonBehaviour<RoomLoader>.Instance().AddEnteredRoom(mainRoom);
		SetCameraFollow();
		int charid = CharacterManager.LastSelectedCharIndex;
		if(charid == 0)
		{
			charid = Singleton<CharacterManager>.Instance().GetRandomAvailableCharacter().m_index;
		}
		LoadCharacterInMainRoom(false,charid);
		SetGameState(eGameState.INIT);
		PlaySound(cfgSounds.SoundID.BGM_MAIN, true, 0);

		if (onRoomLoadStart != null) {
			onRoomLoadStart();
		}
		bool loading = SingletonBehaviour<RoomLoader>.Instance().LoadRoomAssets(new RoomLoader.LoadRoomAssetsCompletedCallback(delegate() {
			SingletonBehaviour<RoomLoader>.Instance().LoadNextRoom();
			if (onRoomLoadOver != null) {
				onRoomLoadOver();
			}
		}));

		// EventMainroomLoaded fires here only when LoadRoomAssets reports no load; the asset
		// callback itself does not fire it.
		if(!loading && EventMainroomLoaded != null)
		{
			EventMainroomLoaded();
		}
	}

	/// <summary>
	/// Tears down the run and restarts it. Objects, UI and rooms are cleared now, and Init,
	/// GameBegin and the main room's OnBackToRoom run only after RoomLoader has refreshed room
	/// assets.
	/// </summary>
	public void PlayAgain()
	{
		// EnterRoom is started by name, which is what lets StopCoroutine stop it by name here.
		CancelInvoke ("SyncEnterActionZone");
		StopCoroutine ("EnterRoom");
		if (m_character) {
			Destroy(m_character.gameObject);
		}
		m_character = null;
		if (m_oldCharacter) {
			Destroy(m_oldCharacter.gameObject);
		}
		m_oldCharacter = null;

		EndCameraVfx();
		
		CameraFollow cameraFollow = Camera.main.GetComponent<CameraFollow>();
		if (cameraFollow != null) {
			cameraFollow.ResetShake();
		}

		SingletonBehaviour<UIManager>.Instance().DestroyAllUI(false);
		SingletonBehaviour<RoomLoader>.Instance().DestroyLoadedRoom();
		SingletonBehaviour<RoomLoader>.Instance().Init();
		SingletonBehaviour<RoomLoader>.Instance().UpdateRoomAssets(new RoomLoader.LoadRoomAssetsCompletedCallback(delegate() {
			LeaveBatterySaving();
			Init();
			GameBegin();
			SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().OnBackToRoom();
		}));

		if (AudioListener.pause)
		{
			AudioListener.pause = false;
		}

		Global.VideoRecording = false;
		// Stops any ReplayKit recording and throws the recording away.
		ReplayKit.StopRecording();
		ReplayKit.Discard();
	}

	/// <summary>
	/// Spawns a fresh character while keeping the current one, which is sent to STATE_SELECTOUT,
	/// and plays the capsule's opening animation.
	/// </summary>
	private void FallInMainCapsule()
	{
		LoadCharacterInMainRoom(true);
		GameObject capsule = GameObject.Find("CapsuleBottom");
		if (capsule != null)
		{
			SkeletonAnimation anim = capsule.GetComponent<SkeletonAnimation>();
			if (anim != null) 
			{
				anim.state.SetAnimation(0, "capsule_open", false);
			}
		}
		
	}
	
	/// <summary>
	/// A charid above 0 overrides the selected character. If no character info is found, the prefab
	/// path is the bare prefix. The new body is pushed down on spawn, the distance baseline and
	/// remainder are reset, and listeners get the character info, which may be null.
	/// </summary>
	public void LoadCharacterInMainRoom(bool DontDestroyOldCharacter = false, int charid = 0)
	{
		int selectCharacter = Singleton<CharacterManager>.Instance().GetSelectedCharacter();
		if(charid > 0)
			selectCharacter = charid;
		string prefabName = Singleton<CharacterManager>.Instance().GetCharacterResourcePathPrefix();
		CharacterManager.CharacterInfo characterInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(selectCharacter);
		if (characterInfo != null) {
			prefabName += characterInfo.m_prefabName;
		}

		Vector3 characterPosition = SingletonBehaviour<RoomLoader>.Instance().GetMainRoom().GetCharacterSpawnPosition();
		GameObject go = Instantiate(Resources.Load(prefabName), characterPosition, Quaternion.identity) as GameObject;
		if (go) {
			if (m_character != null) {
				// With DontDestroyOldCharacter the old body stays in the scene in STATE_SELECTOUT
				// instead of being destroyed.
				if (DontDestroyOldCharacter) {
					m_character.SetState(CharacterBase.eCharacterState.STATE_SELECTOUT);
				} else {
					Destroy(m_character.gameObject);
				}
			}

			m_character = go.GetComponent<CharacterBase>();
            m_character.InitCharacter(selectCharacter);
            m_character.SetState(CharacterBase.eCharacterState.STATE_INIT);
            Rigidbody2D body = go.GetComponent<Rigidbody2D>();
            if( body )
            {
                body.AddForce(Vector2.down*1000);
            }
		}

		m_lastCharacterPositionX = m_character.transform.position.x;
		m_deltaCharacterDistance = 0.0f;
		RefreshScoreMultiple();
		
		if (OnLoadCharacterInMainRoom != null) {
			OnLoadCharacterInMainRoom(characterInfo);
		}
	}	

	public void DestroyCharacterInMainRoom() {
		Destroy(m_character.gameObject);
	}
	
	/// <summary>
	/// Adds a CameraFollow to the main camera when it has none, then sets smoothing, the character
	/// as target, the active room's vertical bounds and scroll, and the offset.
	/// </summary>
	public void SetCameraFollow(float offsetX = 0.125f, float offsetY = 0.0f, float smoothXTime= 0.2f, float smoothYTime = 0.2f)
	{
		Camera cameraMain = Camera.main;
		if(cameraMain)
		{
			CameraFollow cameraFollow = cameraMain.gameObject.GetComponent<CameraFollow>();
			if(cameraFollow == null)
			{
				cameraFollow =cameraMain.gameObject.AddComponent<CameraFollow>();
			}
			if(cameraFollow)
			{
				cameraFollow.SetSmoothTime (smoothXTime, smoothYTime);
				CharacterBase character = GetCharacter();
				if(character)
				{
					cameraFollow.m_trackTarget = character.transform;
				}

				Room activeRoom = GetActiveRoom();
				if(activeRoom)
				{
					Vector3 cameraMinPosition = activeRoom.GetCameraMinPosition();
					Vector3 cameraMaxPosition = activeRoom.GetCameraMaxPosition();
					cameraFollow.SetMinYAndMaxY(cameraMinPosition.y, cameraMaxPosition.y);
					cameraFollow.SetScrollY(activeRoom.GetScrollY());
				}
				CameraFollow.SetOffset(offsetX, offsetY, smoothXTime);
			}
		}
	}
	
	/// <summary>
	/// Ignored during a tutorial revive, so the teaching popup cannot be paused over. Otherwise all
	/// audio is paused through AudioListener.pause.
	/// </summary>
	public void GamePause()
	{
		if (GetGameState () != eGameState.REVIVE_FOR_TUTORIAL) {
			AudioListener.pause = true;
			SetGameState (eGameState.PAUSE);
		}
	}

	/// <summary>
	/// Returns to the state held before the last state change, usually PLAYING after PAUSE.
	/// </summary>
	public void GameResume()
	{
		AudioListener.pause = false;
		SetGameState(m_lastGameState);
	}

	/// <summary>
	/// During an active tutorial, dying in a room not yet passed starts a tutorial retry instead of
	/// ending the game. ReviveGameForTutorial runs before IsRevivedTutorial is set, so the first
	/// death rolls the score back to room entry and later deaths to the last reset.
	/// </summary>
	public void GameOver()
	{
		RoomManager.RoomInfo roomInfo = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive() && roomInfo != null && !roomInfo.IsPassed) {
			ReviveGameForTutorial(roomInfo);
			if (!roomInfo.IsRevivedTutorial) {
				roomInfo.IsRevivedTutorial = true;
			}
		} else {
			Helper.StatisticsCoins ();
			SetGameState (eGameState.GAMEOVER);
            Global.PassRoomCount = 0;

			// The difficulty reported is the one at the loader's next curve index.
			DifficultyCurve.Data data = SingletonBehaviour<DifficultyCurve>.Instance().Get(SingletonBehaviour<RoomLoader>.Instance().m_difficultyCurveNextIndex);
            // Transition and reward rooms have no room info, so a death there sends no room event.
            if (roomInfo != null) StatisticsAnalytics.CustomEvent("Death_Room_" + roomInfo.m_enName + "_" + data.Difficulty);
			EnterBatterySaving();
		}
	}

	public void OnCharacterDead()
	{

	}

	/// <summary>
	/// Called as the character starts dying, so the pause button cannot be used during the death.
	/// </summary>
	public void OnCharacterDeathTrigger()
	{
		UIInfo info = SingletonBehaviour<UIManager>.Instance().InfoUI();
		if(info != null)
		{
			info.EnablePause(false);
		}
	}

	/// <summary>
	/// Looks up the death effect for the cause and does nothing if no config or component exists,
	/// or if the returned parameters name a different cause. Otherwise it arms the slow motion and
	/// sets up the camera zoom.
	/// </summary>
	public void StartCharacterDyingEffect(CharacterBase.eCharacterDeathCause cause, Transform pos = null)
	{
		GameObject configsCenter = Singleton<GameManager>.Instance().GetConfigsCenter();
		if (configsCenter == null) {
			return;
		}
				
		cfgDeathEffects deathEffects = configsCenter.GetComponent<cfgDeathEffects>();
		if (deathEffects == null) {
			return;
		}
		
		cfgDeathEffects.sDeathEffectParams deathEffectParams = deathEffects.GetDeathEffectParams(cause);
		if (deathEffectParams.death != cause) {
			return;
		}
		
		_deathEffectParams = deathEffectParams;
		
		// Resetting _slowmoApplied and both timers lets a new death restart the effect, even if an
		// earlier one was still running.
		if (_deathEffectParams.slowmo) {
			_slowmo = true;
			_slowmoApplied = false;
			_slowmodelayTimer = _deathEffectParams.slowmoDelay;
			_slowmolengthTimer = _deathEffectParams.slowmoLength;
		} else {
			_slowmo = false;
			this.SetGameSpeedUp();
		}
		
		CameraZoom cameraZoom = Camera.main.GetComponent<CameraZoom>();
		if (cameraZoom) {
			cameraZoom.DoZoomIn = _deathEffectParams.zoomin;
			cameraZoom.ZoomInDelay = _deathEffectParams.zoominDelay;
			cameraZoom.ZoomInLength = _deathEffectParams.zoominLength;
			cameraZoom.ZoomInRatio = _deathEffectParams.zoominRatio;
			cameraZoom.ZoomInSpeed = _deathEffectParams.zoominSpeed;
			cameraZoom.ScreenshotDelay = _deathEffectParams.screenshotDelay;
			
			// The zoom targets the character when followCharacter is set or no position is given;
			// otherwise it targets the given transform.
			if (_deathEffectParams.followCharacter) {
				CharacterBase character = GetCharacter();
				if (character != null) {
					cameraZoom.ZoomIn(character.transform.position);
				}
			}
			else {
				if (pos != null) {
					cameraZoom.ZoomIn(pos.position);
				}
				else {
					CharacterBase character = GetCharacter();
					if (character != null) {
						cameraZoom.ZoomIn(character.transform.position);
					}
				}
			}
		}
	}

	public CharacterBase GetCharacter()
	{
		return m_character;
	}
	
	/// <summary>
	/// Ignores null and the current character.
	/// </summary>
	public void SetCharacter(CharacterBase kCharacter)
	{
		if (kCharacter != null && kCharacter != m_character)
		{
		m_character = kCharacter;
		}
	}

	public KAI GetKai()
	{
		return _kai;
	}
	
	/// <summary>
	/// Does nothing when the state does not change. Pause states drop to 30 fps. Entering PLAYING
	/// restores the frame rate and, unless random music is off, picks one of three tracks:
	/// Random.Range(0, 3) gives 0 to 2, so the sound IDs are 1 to 3.
	/// </summary>
	public void SetGameState(eGameState gameState)
	{
		if (m_currentGameState != gameState) {
			m_lastGameState = m_currentGameState;
			m_currentGameState = gameState;
			OnGameStateChanged(m_lastGameState, m_currentGameState);

			if (m_currentGameState == eGameState.PAUSE || m_currentGameState == eGameState.COMMON_PAUSE) {
				EnterBatterySaving();
			} else if (m_currentGameState == eGameState.PLAYING) {
				int index = UnityEngine.Random.Range(0, 3);
				if (m_isUseRandomBGM) {
					PlaySound((cfgSounds.SoundID)(1 + index), true, 0);
				}

				LeaveBatterySaving();
			}
		}		
	}
	
	public eGameState GetGameState()
	{
		return m_currentGameState;
	}

	public eGameState GetLastGameState()
	{
		return m_lastGameState;
	}

	public eGameState GetCurrentGameState()
	{
		return m_currentGameState;
	}

	/// <summary>
	/// Side effects of a state change. The order matters: the PAUSE check at the end saves the time
	/// scale before zeroing it and restores it only when leaving PAUSE, so COMMON_PAUSE leaves time
	/// running.
	/// </summary>
	private void OnGameStateChanged(eGameState lastGameState, eGameState currentGameState)
	{
        UIMissions.DestoryPresentScreen();

		if(currentGameState == eGameState.INIT)
		{
            UIMissions.ShowStartScreen();
            Singleton<GameEventMgr>.Instance().SendEvent(GameEvent.GE_RESTART, new GameEventParam());
		}
		else if(currentGameState == eGameState.PAUSE)
		{
            UIMissions.ShowPauseScreen();
			PauseSound();
		}
		else if(currentGameState == eGameState.GAMEOVER)
		{
			// A revive or game-over screen appears only for a run over 100 distance that has not
			// yet been revived by coin or ad; IsGetFreeGift picks which one.
			if (!revivedUseCoinOrAD && m_distance > 100)
            {
                UIInfo info = SingletonBehaviour<UIManager>.Instance().gameObject.GetComponentInChildren<UIInfo>();

                if (TutorialManager.IsGetFreeGift)
				{					
                    SingletonBehaviour<UIManager>.Instance().LoadUI("UIReviveScreen");
                    if (info != null)
                    {
                        info.ShiftHUDGameOver();
                    }
                }
				else
				{
                    SingletonBehaviour<UIManager>.Instance().LoadUI("UIGameOver");
                    if (info != null)
                    {
                        info.ShiftHUDGamePlay();
                    }
                }
            }
            else
            {
                UIMissionRewardsScreen.CheckRewards();
            }

            EndCameraVfx();
		}

		// The first move from INIT to PLAYING closes the main menu, attaches the camera and raises
		// EventGameStart.
		if(lastGameState == eGameState.INIT && currentGameState == eGameState.PLAYING)
		{
            SingletonBehaviour<UIManager>.Instance().DestroyUI("UIMain", false);

			SetCameraFollow();

			if(EventGameStart != null)
			{
				EventGameStart();
			}
		}

		if(lastGameState == eGameState.PAUSE && currentGameState == eGameState.PLAYING)
		{
			if(EventGameResume != null)
			{
				EventGameResume();
			}
		}

		if(currentGameState == GameController.eGameState.PAUSE)
		{
			this.m_lastTimeScale = Time.timeScale;
			Time.timeScale = 0.0f;
		}
		else
		{
			if(lastGameState == GameController.eGameState.PAUSE)
			{
				Time.timeScale = this.m_lastTimeScale;
				ResumeSound();
			}
		}

	}

	/// <summary>
	/// Started by name so that PlayAgain can stop it with StopCoroutine("EnterRoom").
	/// </summary>
	public void OnEnterRoom(Room room)
	{
		StartCoroutine("EnterRoom", room);
	}

	/// <summary>
	/// Handles entering a room over several frames: it records restore points, stops the character,
	/// moves the camera, waits, loads the room and the next one, waits for the frame rate to
	/// recover, then opens the door and lets the character run.
	/// </summary>
	private IEnumerator EnterRoom(Room room)
	{
		// These restore points are what a tutorial retry rolls back to.
		m_distanceOnEnterRoom = m_distance;
		
		CoinsInGame cic = Singleton<CoinsInGame>.Instance();
		if (cic != null) {
			cic.RecordCoinsOnEnterRoom();
		}

		if (room is RoomBase) {
			MissionManager.OnEvent(MissionEvent.EnterRoom, room);

			m_character.pauseToLoadingRoom = true;
			m_character.SetAnimation("stand", true);

			// RoomBase rooms must have a child named "TransformRoom" that holds the component.
			TransformRoom transformRoom = room.transform.FindChild("TransformRoom").GetComponent<TransformRoom>();
			transformRoom.SetStatus(TransformRoom.RoomStatus.InRoom);

			SingletonBehaviour<RoomLoader>.Instance().SetActiveRoom(room);
			RoomBase bRoom = (RoomBase)room;

			float smoothTime = 0.25f;
			if (Application.platform == RuntimePlatform.Android) {
				smoothTime = 0.2f;
			}
			if (bRoom.m_setCameraOffsetOnRoomEnter) {
				SetCameraFollow(bRoom.m_cameraOffsetX, bRoom.m_cameraOffsetY, smoothTime, smoothTime);
			} else {
				SetCameraFollow(0.125f, 0.0f, smoothTime, smoothTime);
			}
			// Gives the camera half a second of scaled time to settle before the room loads.
			yield return new WaitForSeconds(0.5f);

			((RoomBase)room).OnEnterRoomLoad();
			m_character.ResetVelocity();

			// Transition rooms only send a speed-up event, and reward rooms only load the next
			// room. Only ordinary rooms add to the room count, set the difficulty speed and send
			// enter events.
			if (room is TransitionRoom) {
				PlayerEventParam pe = new PlayerEventParam ();
				pe.pe = RoDPlayerEvent.PE_SPEEDUPGAME;
				Singleton<PlayerEventMgr>.Instance ().SendEvent (pe);
			} else if (room is RewardRoom) {
				yield return StartCoroutine(SingletonBehaviour<RoomLoader>.Instance().InnerLoadNextRoom(1));
			} else {
				m_enteredRoomCount++;
				SingletonBehaviour<RoomOrderLogic>.Instance ().OnEnterRoom ((RoomBase)room);
				GameEventParam ep = new GameEventParam ();
				ep._nParam = room.GetRoomID ();
				Singleton<GameEventMgr>.Instance ().SendEvent (GameEvent.GE_ENTERROOM, ep);
				RoomManager.RoomInfo info = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
				DifficultyCurve.Data data = (room as RoomBase).GetDifficultyCurveData();
				this.SetGameSpeedUp(data);
				if (info != null) {
					StatisticsAnalytics.CustomEvent ("Enter_Room_" + info.m_enName + "_" + data.Difficulty);
				}
				yield return StartCoroutine (SingletonBehaviour<RoomLoader>.Instance ().InnerLoadNextRoom (1));
			}
			SingletonBehaviour<ResourceManager>.Instance ().UnloadUnusedAssets ();
            SingletonBehaviour<UIManager>.Instance().InfoUI().HideVideoStatus();
            float recordTime = Time.time;
			// Waits at most 3 seconds, ending early once the frame rate is back to 90% of its
			// average. For example, with an average of 60 fps it waits until the frame rate
			// reaches 54.
			while (Time.time-recordTime<3f&&Global.FPS<0.9f*Global.AVE_FPS)
			{
				yield return null;
			}
			transformRoom.SetStatus(TransformRoom.RoomStatus.OutRoom);
			
			// A short pause after the door status changes before the character runs again.
			yield return new WaitForSeconds(0.3f);
			
			if (m_character != null) {
				m_character.pauseToLoadingRoom = false;
			}
			m_character.SetAnimation("run", true);
			
			room.OnEnterDoorOpen ();
		} else if (room is TransformRoom) {
			((TransformRoom)room).SetStatus(TransformRoom.RoomStatus.Wait);
		}
	}

	/// <summary>
	/// A null curve entry leaves the current speed unchanged.
	/// </summary>
	public void SetGameSpeedUp(DifficultyCurve.Data data)
	{
		if (data == null) {
			return ;
		}
		this.SetGameSpeedUp(data.GameSpeed, data.BackgroundMusicPitch);
	}

	/// <summary>
	/// Sets time scale directly. Music pitch on the global AudioSource changes only when both the
	/// global object and the configs center exist.
	/// </summary>
	private void SetGameSpeedUp(float gameTimeScale = 1.0f, float backgroundMusicPitch = 1.0f)
	{
		Time.timeScale = gameTimeScale;
		GameObject goGlobal = Singleton<GameManager>.Instance().GetGlobal();
		GameObject configsCenter = Singleton<GameManager>.Instance().GetConfigsCenter();
		if (goGlobal && configsCenter) {
			goGlobal.GetComponent<AudioSource>().pitch = backgroundMusicPitch;
		}
	}

	/// <summary>
	/// Entering and leaving an action zone both clear the rooms that RoomLoader has marked as
	/// entered.
	/// </summary>
	public void OnEnterActionZone (Room room)
	{
		SingletonBehaviour<RoomLoader>.Instance().DestroyEnteredRoom();
	}

	public void OnExitActionZone (Room room)
	{
		SingletonBehaviour<RoomLoader>.Instance().DestroyEnteredRoom();
	}

	/// <summary>
	/// Only ordinary rooms update room order and may trigger the one-time rewind tutorial. Every
	/// room is added to the entered list, which the action-zone hooks later destroy.
	/// </summary>
	public void OnExitRoom(Room room)
	{
		if (room is RoomBase) {
			if (!(room is TransitionRoom) && !(room is RewardRoom)) {
				SingletonBehaviour<RoomOrderLogic>.Instance().OnExitRoom((RoomBase)room);
				CheckToShowTutorialInitRoomsPaused();
			}
		}
		SingletonBehaviour<RoomLoader>.Instance().AddEnteredRoom(room);
	}

	/// <summary>
	/// Shown at most once, because it is marked finished as soon as it appears. It pauses play with
	/// COMMON_PAUSE and keeps the current music when play resumes after the click.
	/// </summary>
	private void CheckToShowTutorialInitRoomsPaused()
	{
		TutorialManager tutorialMgr = SingletonBehaviour<TutorialManager>.Instance();
		if (!tutorialMgr) {
			return;
		}
		if (tutorialMgr.IsTutorialFinished(TutorialManager.eEventSequence.INIT_ROOMS_PAUSED)) {
			return;
		}
		RoomManager roomManager = Singleton<RoomManager>.Instance();
		if (roomManager == null) {
			return;
		}
		if (!roomManager.IsPausedInitRooms()) {
			return;
		}
		
		m_isUseRandomBGM = false;
		SetGameState(GameController.eGameState.COMMON_PAUSE);
		ShowScientistMessageForRewindTutorial();
		if (m_uiScientistMessageForRewindTutorial) {
			m_uiScientistMessageForRewindTutorial.SetMessageKey("TXT_TUTORIAL_PASSED_3_ROOMS");
			m_uiScientistMessageForRewindTutorial.OnClick =delegate() {
				HideScientistMessageForRewindTutorial();
				SetGameState(GameController.eGameState.PLAYING);
				m_isUseRandomBGM = true;
			};
		}

		tutorialMgr.SetTutorialFinished(TutorialManager.eEventSequence.INIT_ROOMS_PAUSED, true);
	}

	public Room GetActiveRoom()
	{
		return SingletonBehaviour<RoomLoader>.Instance().GetActiveRoom();
	}

	public Room GetNextRoom()
	{
		return SingletonBehaviour<RoomLoader>.Instance().GetNextRoom();
	}

	public Room GetTailRoom()
	{
		return SingletonBehaviour<RoomLoader>.Instance().GetTailRoom();
	}
	
	public void NormalFollow()
	{
		SetCameraFollow ();
	}

	/// <summary>
	/// Resets speed and the loader, sets the difficulty index, then reloads the room chain once
	/// assets are ready.
	/// </summary>
	public void SetDifficulty(int kDifficulty)
	{
		SetGameSpeedUp();
		SingletonBehaviour<RoomLoader>.Instance().Init();
		SingletonBehaviour<RoomLoader>.Instance().SetDifficultyCurveIndex(kDifficulty);
		if (onRoomLoadStart != null) {
			onRoomLoadStart();
		}
		SingletonBehaviour<RoomLoader>.Instance().LoadRoomAssets(new RoomLoader.LoadRoomAssetsCompletedCallback(delegate() {
			SingletonBehaviour<RoomLoader>.Instance().Reload();
			if (onRoomLoadOver != null) {
				onRoomLoadOver();
			}
		}));
	}

	/// <summary>
	/// Like SetDifficulty, but the target room name is handed to the loader only inside the asset
	/// callback, just before Reload.
	/// </summary>
	public void ReloadNextRoomInMainRoom(string targetRoomName = "")
	{
		SetGameSpeedUp();
		SingletonBehaviour<RoomLoader>.Instance().Init();
		if (onRoomLoadStart != null) {
			onRoomLoadStart();
		}
		SingletonBehaviour<RoomLoader>.Instance().LoadRoomAssets(new RoomLoader.LoadRoomAssetsCompletedCallback(delegate() {
			SingletonBehaviour<RoomLoader>.Instance().nextTargetRoom = targetRoomName;
			SingletonBehaviour<RoomLoader>.Instance().Reload();
			if (onRoomLoadOver != null) {
				onRoomLoadOver();
			}
		}));
	}

	public bool isRevivedRun ()
	{
		return revivedUseCoinOrAD;
	}

	public int GetEnteredRoom()
	{
		return m_enteredRoomCount;
	}

	/// <summary>
	/// Zeroing the vertical velocity first makes each jump start the same way, however fast the
	/// character was falling. The force is scaled by mass, so the velocity change does not depend
	/// on the body's mass.
	/// </summary>
	public void CharacterJump(Vector2 jumpForce)
	{
		if (m_character && !m_character.IsNotControl()) {
			Rigidbody2D body = m_character.GetComponent<Rigidbody2D>();
			if (body) {
				body.velocity = new Vector2(body.velocity.x, 0.0f);
				body.AddForce(jumpForce * body.mass, ForceMode2D.Force);
			}
		}
	}

	/// <summary>
	/// Does nothing if the same clip is already playing. Otherwise it clears the mixer group and
	/// plays the clip with the listener volume ignored.
	/// </summary>
	public void PlaySound(cfgSounds.SoundID soundID, bool loop, int priority = 0)
	{
		GameObject goGlobal = Singleton<GameManager>.Instance().GetGlobal();
		if (goGlobal) {
			AudioSource audioSource = goGlobal.GetComponent<AudioSource>();
			if (audioSource) {
				if (audioSource.isPlaying && audioSource.clip == cfgSounds.GetAudioClip(soundID)) {
					return ;
				}

                audioSource.outputAudioMixerGroup = null;

				audioSource.clip = cfgSounds.GetAudioClip(soundID);
				audioSource.ignoreListenerVolume = true;
				audioSource.priority = priority;
				audioSource.loop = loop;
				audioSource.Play();
			}
		}
	}

	/// <summary>
	/// Pauses whichever of the global music and the camera's source is playing.
	/// </summary>
	private void PauseSound()
	{
		GameObject goGlobal = Singleton<GameManager>.Instance().GetGlobal();
		if (goGlobal) {
			AudioSource audioSource = goGlobal.GetComponent<AudioSource>();
			if (audioSource) {
				if (audioSource.isPlaying) {
					audioSource.Pause();
				}
			}
		}

		Camera camera = Camera.main;
		if (camera) {
			AudioSource audioSource = camera.GetComponent<AudioSource>();
			if (audioSource != null) {
				if (audioSource.isPlaying) {
					audioSource.Pause();
				}
			}
		}
	}
	
	private void ResumeSound()
	{
		GameObject goGlobal = Singleton<GameManager>.Instance().GetGlobal();
		if (goGlobal) {
			AudioSource audioSource = goGlobal.GetComponent<AudioSource>();
			if (audioSource) {
				audioSource.UnPause();
			}
		}
		
		Camera camera = Camera.main;
		if (camera) {
			AudioSource audioSource = camera.GetComponent<AudioSource>();
			if (audioSource != null) {
				if (audioSource.isPlaying) {
					audioSource.UnPause();
				}
			}
		}
	}

	/// <summary>
	/// Keeps one camera effect at a time: any previous one is destroyed, and the new copy is
	/// parented to the main camera at its origin with unit scale.
	/// </summary>
	public void PlayCameraVfx(GameObject vfx)
	{
		if (vfx == null) {
			return ;
		}
		Transform camera = Camera.main.transform;
		if (camera) {
			if (m_cameraVfx) {
				Destroy(m_cameraVfx.gameObject);
			}

			GameObject go = Instantiate(vfx) as GameObject;
			if (go) {
				m_cameraVfx = go.transform;
				go.transform.parent = camera;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
			}
		}
	}

	public void EndCameraVfx()
	{
		if (m_cameraVfx) {
			Destroy(m_cameraVfx.gameObject);
		}
	}

	/// <summary>
	/// Objects passed here are destroyed by Reset during the next Init.
	/// </summary>
	public void RecycleBin(GameObject trash)
	{
		m_hazardGameObjects.Add(trash);
	}

	/// <summary>
	/// Runs from Init, destroying the recycled objects and resetting the camera zoom and position.
	/// </summary>
	private void Reset()
	{
		for (int i = 0; i < m_hazardGameObjects.Count; i++) {
			Destroy(m_hazardGameObjects[i]);
		}
		m_hazardGameObjects.Clear();
		
		this.ResetCamera(true);
	}

	/// <summary>
	/// Resets zoom and follow policy and the orthographic size, and moves the camera back to its
	/// first position only when resetPostion is true.
	/// </summary>
	private void ResetCamera(bool resetPostion = true)
	{
		m_mainCamera = Camera.main;

		if (m_mainCamera) {
			if (m_cameraInitPoisition == Vector3.zero)
			{
				m_cameraInitPoisition = m_mainCamera.transform.position;
			}
			CameraZoom cameraZoom = m_mainCamera.GetComponent<CameraZoom>();
			if (cameraZoom) {
				cameraZoom.Reset();
			}

			CameraFollow cameraFollow = m_mainCamera.GetComponent<CameraFollow>();
			if (cameraFollow) {
				cameraFollow.ResetZoom();
				cameraFollow.ResetFollowPolicy();

				m_mainCamera.orthographicSize = cameraFollow.InitOrthographicSize;
			}

			if (resetPostion) {
				m_mainCamera.transform.position = m_cameraInitPoisition;
			}
		}
	}

	/// <summary>
	/// Moves the current body to m_oldCharacter and spawns a fresh copy of the same character at
	/// the given position. Returns false without a new body if there is no character, no info or no
	/// instance.
	/// </summary>
	private bool ReviveCharacter(Vector3 position)
	{
		m_oldCharacter = m_character;
		m_character = null;

		if (m_oldCharacter == null) {
			Debug.LogError("GameController, ReviveCharacter, m_character is null");
			return false;
		}
		m_oldCharacter.name += "_Old";

		int characterID = m_oldCharacter.GetCharacterID();
		CharacterManager.CharacterInfo characterInfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(characterID);
		if (characterInfo == null) {
			Debug.LogError("GameController, ReviveCharacter, characterInfo is null");
			return false;
		}
		
		string prefabName = Singleton<CharacterManager>.Instance ().GetCharacterResourcePathPrefix ();
		prefabName += characterInfo.m_prefabName;
		
		GameObject go = Instantiate(Resources.Load(prefabName), position, Quaternion.identity) as GameObject;
		// For character index 141, a prefab carrying SkillBirthKid is swapped for its kid prefab
		// at 0.4 scale.
		if (characterInfo.m_index == 141)
		{
			SkillBirthKid birthkid = go.GetComponent<SkillBirthKid>();
			if (birthkid != null)
			{
				Destroy(go);
				go = Instantiate(birthkid.m_prefabKid, position, Quaternion.identity) as GameObject;
				go.transform.localScale = Vector3.one * 0.4f;
				birthkid = null;
			}
		}
		if (go == null) {
			Debug.LogError("GameController, ReviveCharacter, Instantiated character is null");
			return false;
		}

		m_character = go.GetComponent<CharacterBase> ();
		m_character.InitCharacter(characterID);
		// The character info's cooldown is cleared for the revived body.
		characterInfo.ClearColdDown ();
		
		return true;
	}

	/// <summary>
	/// Kinematic bodies get no interpolation and dynamic ones get interpolation. Colliders on
	/// inactive children are switched too.
	/// </summary>
	private void SetCharacterKinematicAndEnableCollider(CharacterBase character, bool isKinematic, bool enableCollider)
	{
		if (character.CRigidbody) {
			character.CRigidbody.isKinematic = isKinematic;
			if (isKinematic) {
				character.CRigidbody.interpolation = RigidbodyInterpolation2D.None;
			}
			else {
				character.CRigidbody.interpolation = RigidbodyInterpolation2D.Interpolate;
			}
		}

		Collider2D[] colliders = character.GetComponentsInChildren<Collider2D>(true);
		for (int i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = enableCollider;
		}
	}

	/// <summary>
	/// Hiding puts the character under a new inactive parent, so it disappears while keeping its
	/// own active flag. Showing removes that parent, activates the character and destroys whatever
	/// parent it had.
	/// </summary>
	private void ShowCharacter(bool isShow)
	{
		if (!isShow) {
			GameObject characterParent = new GameObject("CharacterParent");
			if (characterParent) {
				characterParent.SetActive(false);
			}
			m_character.transform.parent = characterParent.transform;
		} else {
			Transform characterParent = m_character.transform.parent;
			m_character.transform.parent = null;
			m_character.gameObject.SetActive(true);
			if (characterParent) {
				Destroy(characterParent.gameObject);
			}
		}
	}

	/// <summary>
	/// Plays the revive effect only when both bodies carry SkillRevive and the old one is reviving;
	/// the fake sign moves to the new body.
	/// </summary>
	private void AddReviveVFX()
	{
		SkillRevive skill = m_character.GetComponent<SkillRevive>();
		SkillRevive oldSkill = (m_oldCharacter == null) ? null : m_oldCharacter.GetComponent<SkillRevive>();
		if (skill && oldSkill && oldSkill.IsReveving()) {
			Skill72ChangeFake oldFakeSkill = m_oldCharacter.GetComponent<Skill72ChangeFake>();
			if (oldFakeSkill) {
				oldFakeSkill.TransferFakeSign(m_character);
			}
			m_character.SetState(CharacterBase.eCharacterState.STATE_REVIVE);
			skill.ReviveVfx();
		}
	}

	/// <summary>
	/// Shared first step of every revive. Music restarts, the camera resets in place, and the
	/// room's difficulty speed returns. A hidden, kinematic new body is made at the death position,
	/// and the old body is parked floating at the tail room.
	/// </summary>
	private void ReviveGame(bool resetCoins = true)
	{
		GameObject goGlobal = Singleton<GameManager>.Instance().GetGlobal();
		if (goGlobal) {
			AudioSource audioSource = goGlobal.GetComponent<AudioSource>();
			if (audioSource) {
				audioSource.outputAudioMixerGroup = null;
				audioSource.Play();
			}
		}

		ResetCamera(false);

		RoomBase roomBase = GetActiveRoom() as RoomBase;
		if (roomBase) {
			DifficultyCurve.Data data = roomBase.GetDifficultyCurveData();
			this.SetGameSpeedUp(data);
		}

		Destroy(TriggerToAddVFXR.VFXParent);
		
		_slowmo = false;
		// The rest of this method uses m_oldCharacter, so ReviveCharacter must run first.
		ReviveCharacter(m_character.DiedPosition);
		ShowCharacter(false);
		SetCharacterKinematicAndEnableCollider(m_character, true, false);
		
		m_oldCharacter.gameObject.SetActive(false);
		m_oldCharacter.transform.rotation = Quaternion.identity;
		m_oldCharacter.transform.localScale = m_character.transform.localScale;
		m_oldCharacter.transform.position = GetTailRoom().transform.position;
		m_oldCharacter.SetState(CharacterBase.eCharacterState.STATE_IDLE);
		m_oldCharacter.SetAnimation("float", true);
		SetCharacterKinematicAndEnableCollider(m_oldCharacter, true, false);

		SetCameraFollow ();
		// A revive-specific camera offset; NormalFollow or room entry later set it back.
		CameraFollow.SetOffset(0.5f, 0.5f, 0.15f);

		PlayerEventParam pe = new PlayerEventParam ();
		pe.pe = RoDPlayerEvent.PE_REVIVEGAME;
		Singleton<PlayerEventMgr>.Instance ().SendEvent (pe);

		if (resetCoins) {
			Helper.ResetCoinsInGame();
		}

		LeaveBatterySaving();
	}

	/// <summary>
	/// Coins are reset here, unlike the skill, reaper and tutorial revives.
	/// </summary>
	public void ReviveGameForNormal()
	{
		this.ReviveGame ();
		SetGameState(eGameState.REVIVE_FOR_NORMAL);
	}

	/// <summary>
	/// During the tutorial, an unpassed room turns this into a tutorial retry. Otherwise the ghost
	/// effect plays at the death spot and the revive waits for it to finish.
	/// </summary>
	public void ReviveGameForSkill()
	{
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive()) {
			RoomManager.RoomInfo roomInfo = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
			if (roomInfo != null && !roomInfo.IsPassed) {
				ReviveGameForTutorial(roomInfo);
				if (!roomInfo.IsRevivedTutorial) {
					roomInfo.IsRevivedTutorial = true;
				}
				return ;
			}
		}
		
		float delay = 0.0f;
		GameObject skillVFX = Helper.LoadVFX("VFX/ghost_vfx", m_character.DiedPosition, false);
		if (skillVFX) {
			delay = Helper.ParticleSystemLength(skillVFX.transform);
		}
		
		// The delay is the ghost effect's particle length, or 0 when it failed to load.
		StartCoroutine(DelayToInvoke.DelayToInvokeDo(
			delegate() {
				ReviveGame (false);
				ShowCharacter (true);
				AddReviveVFX ();
				SetGameState (eGameState.REVIVE_FOR_SKILL);
			}
		, delay));
	}

	/// <summary>
	/// Uses the same test as the tutorial branches of GameOver and the revive methods.
	/// </summary>
	public bool HasTutorialRevive()
	{
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive()) {
			RoomManager.RoomInfo roomInfo = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
			if (roomInfo != null && !roomInfo.IsPassed) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same tutorial redirect as the skill revive, then an immediate revive that keeps coins.
	/// </summary>
	public void ReviveGameForReaper()
	{
		if (SingletonBehaviour<TutorialManager>.Instance().IsActive()) {
			RoomManager.RoomInfo roomInfo = Singleton<RoomManager>.Instance().GetRoomInfo(GetActiveRoom().GetRoomID());
			if (roomInfo != null && !roomInfo.IsPassed) {
				ReviveGameForTutorial(roomInfo);
				if (!roomInfo.IsRevivedTutorial) {
					roomInfo.IsRevivedTutorial = true;
				}
				return ;
			}
		}

		ReviveGame (false);
		AddReviveVFX ();
		SetGameState(eGameState.REVIVE_FOR_REAPER);
	}

	/// <summary>
	/// Order: coins return to their room-entry value, the body is swapped, the state is set, then
	/// the score is rolled back. The first retry in a room restores the entry score and later ones
	/// restore the last reset.
	/// </summary>
	public void ReviveGameForTutorial(RoomManager.RoomInfo roomInfo)
	{
		ResetCoinsEnterRoom();
		this.ReviveGame (false);
		SetGameState(eGameState.REVIVE_FOR_TUTORIAL);
		startTutorialRevive = true;
		if (roomInfo.IsRevivedTutorial) {
			ResetScoresLastReset();
		} else {
			ResetScoresEnterRoom();
		}

		ShowUITeachInRoom();
		if (m_uiTeachInRoom) {
			m_uiTeachInRoom.SetMessageKey(roomInfo.TutorialMessageKey);
			m_uiTeachInRoom.SetTeachAnim(roomInfo.TeachAniName);
		}
	}
	
	/// <summary>
	/// Lowers the frame rate while the popup is up and creates it only once.
	/// </summary>
	private void ShowScientistMessageForRewindTutorial()
	{
		EnterBatterySaving();

		if (m_uiScientistMessageForRewindTutorial == null) {
			m_uiScientistMessageForRewindTutorial = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UIScientistBottomMessage>("UIScientistBottomMessage");
		}
	}

	/// <summary>
	/// Destroys the popup if present and restores the frame rate.
	/// </summary>
	private void HideScientistMessageForRewindTutorial()
	{
		if (m_uiScientistMessageForRewindTutorial) {
			SingletonBehaviour<UIManager>.Instance().DestroyUI(m_uiScientistMessageForRewindTutorial.gameObject);
		}

		LeaveBatterySaving();
	}

	private void ShowUITeachInRoom()
	{
		EnterBatterySaving();
		
		if (m_uiTeachInRoom == null) {
			m_uiTeachInRoom = SingletonBehaviour<UIManager>.Instance().CreateUIPopup<UITeachInRoom>("UITeachInRoom");
		}

		TutorialChecker.OnUITeachInRoomShow();
	}

	private void HideUITeachInRoom()
	{
		if (m_uiTeachInRoom) {
			SingletonBehaviour<UIManager>.Instance().DestroyUI(m_uiTeachInRoom.gameObject, true);
		}
		
		LeaveBatterySaving();
	}

	/// <summary>
	/// Moves the character so that its hat point lands on the given position. For example, a body
	/// at (5,2) with its hat at (5.2,3.1) gives an offset of (-0.2,-1.1), so target (10,0) puts the
	/// body at (9.8,-1.1).
	/// </summary>
	private void SetCharacterHeadToPosition(CharacterBase character, Vector3 position)
	{
		if (character == null) {
			return ;
		}
		Vector2 hatPosition = character.GetHatPosition();
		float offsetX = character.transform.position.x - hatPosition.x; 
		float offsetY = character.transform.position.y - hatPosition.y; 
		Vector3 newCharacterPosition = position;
		newCharacterPosition.x += offsetX;
		newCharacterPosition.y += offsetY;
		character.transform.position = newCharacterPosition;
	}

	/// <summary>
	/// Requests the loading screen only on the first nested call and raises the depth only when the
	/// screen component is found. Returns null when it is not found.
	/// </summary>
	public UILoading StartLoading()
	{
		if (m_loadingMuteCount <= 0) {
			m_loadingSubject.Notify();
		}

		GameObject uiloadingGameObject = SingletonBehaviour<UIManager>.Instance().FindUI("UILoading");
		if (uiloadingGameObject == null) {
			Debug.LogError("GameController, StartLoading, Loaded UILoading is null");
			return null;
		}
		UILoading loading = uiloadingGameObject.GetComponent<UILoading>();
		if (loading == null) {
			Debug.LogError("GameController, StartLoading, UILoading is null");
			return null;
		}
		m_loadingMuteCount++;

		return loading;
	}

	/// <summary>
	/// Releases the loading screen when the depth returns to zero. For example, two starts followed
	/// by two stops notify completion on the second stop.
	/// </summary>
	public void StopLoading()
	{
		m_loadingMuteCount--;

		if (m_loadingMuteCount <= 0) {
			m_loadingCompletedSubject.Notify();
		}
	}

	/// <summary>
	/// Lowers the target frame rate to 30 while play is paused or a popup is up.
	/// </summary>
	public static void EnterBatterySaving()
	{
		Main.SetApplicationTargetFrameRate(30);
	}

	/// <summary>
	/// Restores 60 fps, or stays at 30 when the game's battery-saving option is on.
	/// </summary>
	public static void LeaveBatterySaving()
	{
		Main.SetApplicationTargetFrameRate(Main.IsBatterySaving ? 30 : 60);
	}
}
