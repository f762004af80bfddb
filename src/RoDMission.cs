/*
 * Defines serializable missions that count player progress toward a randomly rolled goal and move
 * through pool, current, complete, cooldown and inactive states. Outside code drives each mission
 * by calling OnPlayerEvent, OnGameEvent and OnUpdate. Every state change goes through SetState,
 * whose OnChangeState hook rolls a new goal on entering current and clears counters on entering
 * cooldown. On completion that hook hands the mission to the MissionManager and sends a
 * PE_COMPLETEMISSION event, which the cooldown and inactive branches count. Subclasses replace the
 * counting rule but reuse the CheckEvent filters and the base inactive handling.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class RoDMission
{
	/// <summary>
	/// MC_INVALID is 0, so it is the value of an unset _category.
	/// </summary>
	public enum RoDMissionCategory : int
	{
		MC_INVALID	= 0,
		MC_SKILL	= 1,
		MC_TIME		= 2,
		MC_PURCHASE	= 3,
	}

	/// <summary>
	/// MS_POOL is the starting value of _ms, and every change to _ms in these classes goes through
	/// SetState.
	/// </summary>
	public enum RoDMissionState : int
	{
		MS_CURRENT		= 0,
		MS_COMPELETE	= 1,
		MS_COOLDOWN		= 2,
		MS_POOL			= 3,
		MS_PICKED		= 4,
		MS_INACTIVE		= 5,
		MS_GOAL			= MS_CURRENT,	// the subclasses' name for the in-progress state
	}

	/// <summary>
	/// CheckActivability compares this against three specific ids to add the coin-level and
	/// room-index gates.
	/// </summary>
	[SerializeField]// for IO
	public RoDMissionID _missionID;

	[Serializable]
	public struct MPActiveRequirs
	{
		public int requiredChaID;
		public int minCompleteMissions;
		public int unlockRoomID;
	}

	[Serializable]
	public struct MPCooldownPeriod
	{
		/// <summary>
		/// A cooling-down mission must count more PE_COMPLETEMISSION events than this before it
		/// returns to the pool. With 2, the third one counted releases it.
		/// </summary>
		public int numMissionsToBeCleared;
	}

	[Serializable]
	public struct MPGoal
	{
		public RoDPlayerEvent playerEvent;
		public MinMax minmax;
		public int minint;// random min
		public int maxint;// random max
		public float minf;
		public float maxf;
		public int miny;
		public int maxy;
		public int specificChaID;
		public int specificRoomID;
		public int runs;
		/// <summary>
		/// Must not be null, because GetMissionInfo calls Contains on it. The first " X " and the
		/// first " Y " in it are replaced with the rolled values.
		/// </summary>
		public string desc;// mission description
	}

	[Serializable]
	public struct MPOther
	{
		public int iconID;// icon id in mission table
	}

	[Serializable]
	public struct MPReward
	{
		public int numKeys;
	}

	[Serializable]
	public struct MissionParams
	{
		public MPGoal _goal;
		public MPReward _reward;
		public RoDMissionCategory _category;
		public MPActiveRequirs _activeRequirs;
		public MPCooldownPeriod _cooldownPeriod;
		public MPOther _other;
	}

    [SerializeField]// for IO
	public MissionParams _missionParams;
    #region internal stuff
    /// <summary>
    /// A new mission sits in the pool and counts nothing until Current() moves it to MS_CURRENT.
    /// </summary>
    protected RoDMissionState _ms = RoDMissionState.MS_POOL;

    /// <summary>
    /// Holds int.MaxValue until OnInit rolls a goal, so the count check cannot complete a mission
    /// before then and progress stays near 0. In the Beat subclasses this value is an upper limit,
    /// so MaxValue means no limit.
    /// </summary>
    protected int _goalQuanity          = int.MaxValue;
	protected int _goaly                = int.MaxValue;
	protected int _count                = 0;
	/// <summary>
	/// 1-based index of the run inside the current runs window. OnGameEvent advances it on every
	/// restart.
	/// </summary>
	protected int _nRuns                = 1;
    /// <summary>
    /// Reset clears the cooldown counter when the mission enters cooldown. Nothing here clears the
    /// inactive counter, so completions seen during separate inactive periods add up toward
    /// minCompleteMissions.
    /// </summary>
    protected int _cooldownCompleteMissionCount = 0;
    protected int _inactiveCompleteMissionCount = 0;

    #endregion

    #region fill custom data in subclass
	// fill parameter
    public virtual float GetMissionProgress() { return (float)_count / (float)_goalQuanity; }
    
    /// <summary>
    /// Builds display text from desc by replacing the first " X " with the goal quantity and the
    /// first " Y " with _goaly. It then appends a character name and a runs suffix. For example,
    /// "Collect X coins" with goal 5 and runs 3 becomes "Collect 5 coins in 3 runs".
    /// </summary>
    public virtual string GetMissionInfo() // format string
	{
        string missionDesc = _missionParams._goal.desc;
        if (missionDesc.Contains(" X "))
        {
            string strX = " " + _goalQuanity.ToString() + " ";
            // Inserting " 5 " before the placeholder gives "Collect 5  X coins". The next IndexOf
            // finds " X " after the inserted text (index 10), and removing three characters leaves
            // "Collect 5 coins". A number never contains " X ", so the lookup always lands on the
            // placeholder.
            missionDesc = missionDesc.Insert(missionDesc.IndexOf(" X "), strX);
            missionDesc = missionDesc.Remove(missionDesc.IndexOf(" X "), 3);
        }

        if (missionDesc.Contains(" Y "))
        {
            string strY = " " + _goaly.ToString() + " ";
            missionDesc = missionDesc.Insert(missionDesc.IndexOf(" Y "), strY);
            missionDesc = missionDesc.Remove(missionDesc.IndexOf(" Y "), 3);
        }

		// The name is appended only when the id is nonzero and CharacterManager returns info for
		// it.
		if(_missionParams._goal.specificChaID != 0)
		{
			CharacterManager.CharacterInfo cinfo = Singleton<CharacterManager>.Instance().GetCharacterInfo(_missionParams._goal.specificChaID);
			if(null != cinfo)
			{
				string cname = cinfo.m_name;
                missionDesc += " with " + cname;
			}
		}

		// A runs value of 1 reads " in a run" and larger values print the count. A value of 0 or
		// less adds nothing.
		if(_missionParams._goal.runs > 0)
        {
			if(_missionParams._goal.runs > 1)
			{
				missionDesc += " in " + _missionParams._goal.runs.ToString() + " runs";
			}
			else
			{
				missionDesc += " in a run";
			}
        }

        return missionDesc;
	}

    public virtual string GetMissionReward() { return string.Empty; }
    #endregion

    #region internal processing
    public RoDMissionState GetState() { return _ms; }
    /// <summary>
    /// Through OnChangeState, entering current runs OnInit, which zeroes the count and rolls a new
    /// goal.
    /// </summary>
    public void Current() { SetState(RoDMissionState.MS_CURRENT); }
    /// <summary>
    /// Through OnChangeState, entering cooldown runs Reset.
    /// </summary>
    public void Cooldown() { SetState(RoDMissionState.MS_COOLDOWN); }
    public void Pick() { SetState(RoDMissionState.MS_PICKED); }

    /// <summary>
    /// A request for the state already held is ignored. This way the goal reroll and the completion
    /// notice fire once per real transition, and calling Current() on a current mission does not
    /// reroll.
    /// </summary>
    protected void SetState(RoDMissionState ms)
    {
        if(_ms != ms)
        {
            _ms = ms;
            OnChangeState();
        }
    }

    /// <summary>
    /// Runs after _ms has been updated, so each check below tests the new state.
    /// </summary>
    protected virtual void OnChangeState()
    {
        if(_ms == RoDMissionState.MS_COMPELETE)
        {
            // get mission manager
            GameObject ggo = Singleton<GameManager>.Instance().GetGlobal();
            if(null != ggo)
            {
                MissionManager mm = ggo.GetComponent<MissionManager>();
                if(mm)
                {
                    // The mission is queued as completed before a replacement is picked. The
                    // completion event below is sent even when no global object or MissionManager
                    // is found.
                    mm.EnqueueCompeletedMission(this);
                    mm.PickNewMission();
                }
            }

            // player event
            PlayerEventParam ep = new PlayerEventParam();
            ep.pe = RoDPlayerEvent.PE_COMPLETEMISSION;
            Singleton<PlayerEventMgr>.Instance().SendEvent(ep);
        }
        
        if(_ms == RoDMissionState.MS_CURRENT)
        {
            OnInit();
        }

        if(_ms == RoDMissionState.MS_COOLDOWN)
        {
            Reset();
        }
    }

	public virtual void Reward()
	{
		Helper.AddKey(_missionParams._reward.numKeys);
	}

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so minint 3 and maxint 6 roll 3, 4 or
    /// 5, and equal bounds return that bound. A roll of 0 becomes int.MaxValue so that `_count
    /// &gt;= goal` does not hold at once. _goaly gets no such adjustment.
    /// </summary>
    public virtual void OnInit()
    {
        _count = 0;
        _goalQuanity = UnityEngine.Random.Range(_missionParams._goal.minint, _missionParams._goal.maxint);
        _goaly = UnityEngine.Random.Range(_missionParams._goal.miny, _missionParams._goal.maxy);
        if(_goalQuanity == 0)
            _goalQuanity = int.MaxValue;
    }

    /// <summary>
    /// Checks each gate in order and skips the remaining gates once one fails. It then sets MS_POOL
    /// or MS_INACTIVE, overwriting whatever state the mission held. For example,
    /// minCompleteMissions 3 keeps the mission inactive until three completions have been counted
    /// while it was inactive.
    /// </summary>
    public virtual void CheckActivability()
    {
        bool active = true;

        if(_missionParams._activeRequirs.minCompleteMissions > 0)
        {
            if(_inactiveCompleteMissionCount < _missionParams._activeRequirs.minCompleteMissions)
            {
                active = false;
            }
        }

        if(active && _missionParams._activeRequirs.requiredChaID > 0)  // has requrement
        {
            bool unlocked = Singleton<CharacterManager>.Instance().IsUnlocked(_missionParams._activeRequirs.requiredChaID);
            if(!unlocked) 
            {
                active = false;
            }
        }

        if(active && _missionParams._activeRequirs.unlockRoomID > 0)  // has requrement
        {
            bool unlocked = Singleton<RoomManager>.Instance().IsUnlocked(_missionParams._activeRequirs.unlockRoomID);
            if(!unlocked) 
            {
                active = false;
            }
        }
        
        // 1 level status quo, since all silver coin room has at least level 2 by default
        if(active && _missionID == RoDMissionID.MID_SILVERCOIN)  // check level2~4
        {
            bool iff = false;
            // Only rooms the RoomManager reports as unlocked are scanned. One room in the level
            // range is enough.
            List<RoomManager.RoomInfo> riArray = Singleton<RoomManager>.Instance().GetUnlockedRooms();
            foreach(RoomManager.RoomInfo ri in riArray)
            {
                if(ri.CoinLevel > 1 && ri.CoinLevel < 5)
                {
                    iff = true;
                    break;
                }
            }
            if(!iff) 
            {
                active = false;
            }
        }

        // 4 level status quo, since all gold coin room has at least level 5 by default
        if(active && _missionID == RoDMissionID.MID_GOLDCOIN)  // check level5
        {
            bool iff = false;
            List<RoomManager.RoomInfo> riArray = Singleton<RoomManager>.Instance().GetUnlockedRooms();
            foreach(RoomManager.RoomInfo ri in riArray)
            {
                if(ri.CoinLevel > 4)
                {
                    iff = true;
                    break;
                }
            }
            if(!iff) 
            {
                active = false;
            }
        }

        // rooms 1, 5 and 10 can always run into this mission
        if(active && _missionID == RoDMissionID.MID_HITNOCOIN)
        {
            bool iff = false;
            List<RoomManager.RoomInfo> riArray = Singleton<RoomManager>.Instance().GetUnlockedRooms();
            foreach(RoomManager.RoomInfo ri in riArray)
            {
                // m_index is compared directly. With none of these three rooms unlocked, the
                // mission goes inactive.
                if(ri.m_index == 1 || ri.m_index == 5 || ri.m_index == 10)
                {
                    iff = true;
                    break;
                }
            }
            if(!iff) 
            {
                active = false;
            }            
        }
        
        if(active)
        {
            SetState(RoDMissionState.MS_POOL);
        }
        else
        {
            SetState(RoDMissionState.MS_INACTIVE);
        }
    }

    public virtual int GetGoalQuanity() { return _goalQuanity; }
    /// <summary>
    /// Clears progress and the cooldown counter. It keeps the rolled goal, _nRuns and the inactive
    /// counter. Subclasses extend it to clear their own trackers.
    /// </summary>
    public virtual void Reset()
    {
        _count = 0;
        _cooldownCompleteMissionCount = 0;
    }

    /// <summary>
    /// Returns false as soon as one enabled filter fails. The filters use the event's chaid and
    /// roomid, and a filter at 0 or less is off, so a mission with none set accepts every event of
    /// its goal type.
    /// </summary>
    protected virtual bool CheckEvent(PlayerEventParam ep)
    {
        if(_missionParams._goal.specificChaID > 0)  // has requrement
        {
            if(ep.chaid != _missionParams._goal.specificChaID)
            {
                return false;
            }
        }

        if(_missionParams._goal.specificRoomID > 0)  // has requrement
        {
            if(ep.roomid != _missionParams._goal.specificRoomID)
            {
                return false;
            }
        }

        if(_missionParams._goal.runs > 0)  // has requrement
        {
			if(_nRuns > _missionParams._goal.runs)
			{
				return false;
			}
        }

        return true;
    }

	/// <summary>
	/// With runs 3, restarts move _nRuns from 1 to 2 to 3, and the next restart wraps it to 1 and
	/// zeroes _count. The goal must therefore be reached within three consecutive runs. Missions
	/// with runs 0 ignore restarts here.
	/// </summary>
	public virtual void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		if(ge == GameEvent.GE_RESTART)
		{
			if(_missionParams._goal.runs > 0)
			{
				_nRuns ++;
				if(_nRuns > _missionParams._goal.runs)
				{
					_nRuns = 1;
					_count = 0;
				}
			}
		}
	}
    
    /// <summary>
    /// The three branches are separate ifs tested in sequence against _ms, so a later branch sees
    /// any state change made by an earlier one.
    /// </summary>
    public virtual void OnPlayerEvent(PlayerEventParam ep)
    {
        if(_ms == RoDMissionState.MS_CURRENT && ep.pe == _missionParams._goal.playerEvent)
        {
            if(CheckEvent(ep)) 
            {
                _count++;

                // Completion happens on equality, so goal 5 completes on the fifth accepted event.
                if(_count >= _goalQuanity)
                {
                    SetState(RoDMissionState.MS_COMPELETE);
                }
            }
        }

        if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
        {
            _cooldownCompleteMissionCount++;

            // The test is strictly greater: with numMissionsToBeCleared 0, the first completion
            // counted during cooldown returns the mission to the pool.
            if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
            {
                SetState(RoDMissionState.MS_POOL);
            }
        }

        // inactive 
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            // Each completion counted here also reruns the gates, which either keep the mission
            // inactive or move it to the pool.
            if(ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
            {
                _inactiveCompleteMissionCount++;
                CheckActivability();
            }

            if(ep.pe == RoDPlayerEvent.PE_UNLOCKCHA)
            {
                CheckActivability();// we just recheck the activablility because we need unlocked characters
            }

            if(ep.pe == RoDPlayerEvent.PE_UNLOCKROOM)
            {
                CheckActivability();// we just recheck the activablility because we need unlocked rooms
            }
        }
    }

    public virtual void OnUpdate()
    {

    }
    #endregion
};

// life span missions
[System.Serializable]
public class RoDMScore : RoDMission
{
    /// <summary>
    /// Holds the most recent score from the goal event, not a running total.
    /// </summary>
    private int _nCurrentScore;

	public override void OnInit()
	{
		base.OnInit();
		
		_nCurrentScore = 0;
	}

	public  override void Reset()
	{
		base.Reset();
        
        _nCurrentScore = 0;
	}

    public override float GetMissionProgress() 
    {
        return (float)_nCurrentScore / (float)_goalQuanity;
    }

	/// <summary>
	/// Inactive handling goes to the base so the activation gates keep working. The current and
	/// cooldown branches are rewritten here because the base current branch would increment _count.
	/// </summary>
	public override void OnPlayerEvent(PlayerEventParam ep)
	{
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            base.OnPlayerEvent(ep);
            return;
        }

		if(_ms == RoDMissionState.MS_CURRENT && ep.pe == _missionParams._goal.playerEvent)
		{
			if(CheckEvent(ep)) 
			{
                // paramN is the score itself. Goal 1000 completes on the first accepted event that
                // reports 1000 or more.
                _nCurrentScore = ep.paramN;

				if(_nCurrentScore >= _goalQuanity)
				{
					SetState(RoDMissionState.MS_COMPELETE);
				}
			}
		}

		if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
		{
			_cooldownCompleteMissionCount++;
			
			if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
			{
				SetState(RoDMissionState.MS_POOL);
			}
		}
	}
};

[System.Serializable]
public class RoDMSkipOverBarrel : RoDMission
{
    /// <summary>
    /// Set by a launch event and cleared on every landing, restart or room exit. A landing counts
    /// only after a launch that has not yet been used.
    /// </summary>
    private bool _launched;
    /// <summary>
    /// The x position carried in the launch event's paramF.
    /// </summary>
    private float _launchBarrelPosX;

    public override void OnInit()
    {
        base.OnInit();
        
        _launched = false;
    }
    
    public override void Reset()
    {
        base.Reset();
        
        _launched = false;
    }

    public override void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		base.OnGameEvent(ge, ep);
        
		if(ge == GameEvent.GE_RESTART)
		{
            _launched = false;
		}
		
        if(ge == GameEvent.GE_EXITROOM)
        {
            _launched = false;
        }
	}
    
    /// <summary>
    /// Progress is all or nothing, because this mission keeps no partial count.
    /// </summary>
    public override float GetMissionProgress()
    {
        return (_ms == RoDMissionState.MS_COMPELETE) ? 1.0f : 0.0f;
    }
    
    public override void OnPlayerEvent(PlayerEventParam ep)
    {
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            base.OnPlayerEvent(ep);
            return;
        }

		if(_ms == RoDMissionState.MS_CURRENT)
        {
            if(ep.pe == RoDPlayerEvent.PE_LAUNCHBYBARREL)
            {
                _launched = true;
                _launchBarrelPosX = ep.paramF;
            }

            // The launch flag is cleared whether or not the goal was met, so each launch is judged
            // by exactly one landing.
            if(ep.pe == RoDPlayerEvent.PE_FALLINBARREL && _launched)
            {
                if(CheckEvent(ep)) 
                {
                    if(_numberOfOverBarrel(ep.paramF) >= _goalQuanity)
                    {
                        SetState(RoDMissionState.MS_COMPELETE);
                    }
                }
                
                _launched = false;
            }
        }

		if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
		{
			_cooldownCompleteMissionCount++;
			
			if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
			{
				SetState(RoDMissionState.MS_POOL);
			}
		}
    }
    
    /// <summary>
    /// Counts barrels in the active BarrelRoom whose x lies strictly between the launch x and the
    /// landing x, so a landing left of the launch counts none. For example, launch at 2 and landing
    /// at 10 with barrels at 2, 5, 8 and 10 gives 2. Outside a BarrelRoom it returns 0.
    /// </summary>
    private int _numberOfOverBarrel(float endBarrelPosX)
    {
		int ret = 0;
		RoomBase roomBase = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as RoomBase;
        BarrelRoom barrelRoom = roomBase as BarrelRoom;
        if(barrelRoom == null)
            return 0;
		
        Barrel[] barrels = barrelRoom.GetComponentsInChildren<Barrel>();
        
        foreach(Barrel b in barrels)
        {
            float posx = b.transform.position.x;
            if(posx > _launchBarrelPosX && posx < endBarrelPosX)
            {
                ret ++;
            }
        }
        
        return ret;
    }
};

[System.Serializable]
public class RoDMBeatBotanicalGarden : RoDMission
{
    /// <summary>
    /// Counts PE_COLLAPSEUMBRELLA events in the current attempt. Restarts and room exits clear it.
    /// </summary>
    private int _nCollapseTimes;

    public override void OnInit()
    {
        base.OnInit();
        
        _nCollapseTimes = 0;
    }
    
    public override void Reset()
    {
        base.Reset();
        
        _nCollapseTimes = 0;
    }

    public override void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		base.OnGameEvent(ge, ep);
        
		if(ge == GameEvent.GE_RESTART)
		{
            _nCollapseTimes = 0;
		}
		
        if(ge == GameEvent.GE_EXITROOM)
        {
            _nCollapseTimes = 0;
        }
	}
    
    public override float GetMissionProgress()
    {
        return (_ms == RoDMissionState.MS_COMPELETE) ? 1.0f : 0.0f;
    }
    
    public override void OnPlayerEvent(PlayerEventParam ep)
    {
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            base.OnPlayerEvent(ep);
            return;
        }

		if(_ms == RoDMissionState.MS_CURRENT)
        {
            if(ep.pe == RoDPlayerEvent.PE_COLLAPSEUMBRELLA)
            {
                _nCollapseTimes ++;
            }

            if(ep.pe == _missionParams._goal.playerEvent)
            {
                if(CheckEvent(ep)) 
                {
                    // Here _goalQuanity is a ceiling. With goal 2, the goal event with paramN 7
                    // completes the mission only if there have been at most two collapses. A third
                    // collapse blocks completion until a restart or room exit clears the counter.
                    if(ep.paramN == 7 && _nCollapseTimes <= _goalQuanity)
                    {
                        SetState(RoDMissionState.MS_COMPELETE);
                    }
                }
            }
        }

		if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
		{
			_cooldownCompleteMissionCount++;
			
			if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
			{
				SetState(RoDMissionState.MS_POOL);
			}
		}
    }
};

[System.Serializable]
public class RoDMBeatRoomZipLine : RoDMission
{
    /// <summary>
    /// Counts PE_SWITCHZIPLINELANE events in the current attempt. Restarts and room exits clear it.
    /// </summary>
    private int _nTimesSwitchLane;

    public override void OnInit()
    {
        base.OnInit();
        
        _nTimesSwitchLane = 0;
    }
    
    public override void Reset()
    {
        base.Reset();
        
        _nTimesSwitchLane = 0;
    }

    public override void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		base.OnGameEvent(ge, ep);
        
		if(ge == GameEvent.GE_RESTART)
		{
            _nTimesSwitchLane = 0;
		}
		
        if(ge == GameEvent.GE_EXITROOM)
        {
            _nTimesSwitchLane = 0;
        }
	}
    
    public override float GetMissionProgress()
    {
        return (_ms == RoDMissionState.MS_COMPELETE) ? 1.0f : 0.0f;
    }
    
    public override void OnPlayerEvent(PlayerEventParam ep)
    {
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            base.OnPlayerEvent(ep);
            return;
        }

		if(_ms == RoDMissionState.MS_CURRENT)
        {
            if(ep.pe == RoDPlayerEvent.PE_SWITCHZIPLINELANE)
            {
                _nTimesSwitchLane ++;
            }

            if(ep.pe == _missionParams._goal.playerEvent)
            {
                if(CheckEvent(ep)) 
                {
                    // Same ceiling rule with paramN 12: the goal event completes the mission only
                    // while lane switches stay at or below the goal.
                    if(ep.paramN == 12 && _nTimesSwitchLane <= _goalQuanity)
                    {
                        SetState(RoDMissionState.MS_COMPELETE);
                    }
                }
            }
        }

		if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
		{
			_cooldownCompleteMissionCount++;
			
			if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
			{
				SetState(RoDMissionState.MS_POOL);
			}
		}
    }
};

[System.Serializable]
public class RoDMBeatRoomBee : RoDMission
{
    /// <summary>
    /// Counts PE_PROPELLVEHICLE events in the current attempt. Restarts and room exits clear it.
    /// </summary>
    private int _nTimesPropellVehicle;

    public override void OnInit()
    {
        base.OnInit();
        
        _nTimesPropellVehicle = 0;
    }
    
    public override void Reset()
    {
        base.Reset();
        
        _nTimesPropellVehicle = 0;
    }

    public override void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		base.OnGameEvent(ge, ep);
        
		if(ge == GameEvent.GE_RESTART)
		{
            _nTimesPropellVehicle = 0;
		}
		
        if(ge == GameEvent.GE_EXITROOM)
        {
            _nTimesPropellVehicle = 0;
        }
	}
    
    public override float GetMissionProgress()
    {
        return (_ms == RoDMissionState.MS_COMPELETE) ? 1.0f : 0.0f;
    }
    
    public override void OnPlayerEvent(PlayerEventParam ep)
    {
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            base.OnPlayerEvent(ep);
            return;
        }

		if(_ms == RoDMissionState.MS_CURRENT)
        {
            if(ep.pe == RoDPlayerEvent.PE_PROPELLVEHICLE)
            {
                _nTimesPropellVehicle ++;
            }

            if(ep.pe == _missionParams._goal.playerEvent)
            {
                if(CheckEvent(ep)) 
                {
                    // Same ceiling rule with paramN 13: the goal event completes the mission only
                    // while propel events stay at or below the goal.
                    if(ep.paramN == 13 && _nTimesPropellVehicle <= _goalQuanity)
                    {
                        SetState(RoDMissionState.MS_COMPELETE);
                    }
                }
            }
        }

		if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
		{
			_cooldownCompleteMissionCount++;
			
			if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
			{
				SetState(RoDMissionState.MS_POOL);
			}
		}
    }
};

[System.Serializable]
public class RoDMRobotDog : RoDMission
{
    /// <summary>
    /// Accumulated Time.deltaTime while the character is within range of the robot dog. It is
    /// compared against _goalQuanity as seconds.
    /// </summary>
    float _timer;

    public RoDMRobotDog()
    {

    }
    
    public override void OnInit()
	{
		base.OnInit();

        _timer = 0.0f;
	}
    
    public  override void Reset()
	{
		base.Reset();
        
        _timer = 0.0f;
	}

    public override float GetMissionProgress() 
    {
        return _timer / (float)_goalQuanity;
    }

    /// <summary>
    /// The difference is signed, so a character anywhere behind the dog counts, as does one up to 4
    /// units ahead. No time is added when there is no character.
    /// </summary>
    private void _updateTimer(float robotDogPosX)
    {
		CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
		if(null != character)
        {
            if(character.transform.position.x - robotDogPosX < 4.0f)
            {
                _timer += Time.deltaTime;
            }
        }
    }

	public override void OnPlayerEvent(PlayerEventParam ep)
	{
        if(_ms == RoDMissionState.MS_INACTIVE)
        {
            base.OnPlayerEvent(ep);
            return;
        }

        if(_ms == RoDMissionState.MS_CURRENT && ep.pe == _missionParams._goal.playerEvent)
		{
			if(CheckEvent(ep)) 
			{
                // Each accepted event adds the current frame's Time.deltaTime once, so the timer
                // grows only through the events received.
                _updateTimer(ep.paramF);

				if(_timer >= (float)_goalQuanity)
				{
					SetState(RoDMissionState.MS_COMPELETE);
				}
			}
		}

		if(_ms == RoDMissionState.MS_COOLDOWN && ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
		{
			_cooldownCompleteMissionCount++;
			
			if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
			{
				SetState(RoDMissionState.MS_POOL);
			}
		}
	}
};

[System.Serializable]
public class RoDMCloseBrushWithLaser : RoDMission
{
	/// <summary>
	/// Per-mission settings serialized with the mission: the distance under which a laser starts
	/// being tracked, and the countdown in seconds before it counts.
	/// </summary>
	[SerializeField]
	public float Distance;
	[SerializeField]
	public float LastingTime;
	/// <summary>
	/// These two lists are parallel: index i holds the remaining countdown for the laser at the
	/// same index. An expired timer stays in the list but is skipped, so each entry adds to _count
	/// once.
	/// </summary>
	List<float> _timerList = new List<float>();
	List<Killer> _closeLaserList = new List<Killer>();


	public override void OnInit()
	{
		base.OnInit();
		_timerList.Clear();
		_closeLaserList.Clear();
	}
    
    public  override void Reset()
	{
		base.Reset();
		_timerList.Clear();
		_closeLaserList.Clear();
	}

	public override void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		base.OnGameEvent(ge, ep);
		if(ge == GameEvent.GE_RESTART)
		{
			_timerList.Clear();
			_closeLaserList.Clear();
		}
		if(ge == GameEvent.GE_EXITROOM)
		{
			_timerList.Clear();
			_closeLaserList.Clear();
		}
	}

	/// <summary>
	/// Runs only while current, in a LaserRoom and with a living character. Each frame only the
	/// single nearest laser is considered, and it is added once if it is closer than Distance.
	/// Countdowns advance only on frames that pass these checks, and a tracked laser keeps counting
	/// down after the character moves away.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if(_ms != RoDMissionState.MS_CURRENT)
		{
			return;
		}
        
        LaserRoom laserRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as LaserRoom;
		if(null == laserRoom)
        	return;

		CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if(character == null)
            return;
		if(character.IsDead())
			return;
        
		KillerLaser[] lasers = laserRoom.GetComponentsInChildren<KillerLaser>();
		float nearestDistance = float.MaxValue;
		KillerLaser nearestLaser = null;
		foreach(KillerLaser l in lasers)
		{
			float ditance = Vector3.Distance(l.transform.position, character.transform.position);
			if(ditance < nearestDistance)
			{
				nearestDistance = ditance;
				nearestLaser = l;
			}
		}

		if(nearestDistance < Distance && nearestLaser != null && !_isAlreadyInList(nearestLaser))
		{
			_closeLaserList.Add(nearestLaser);
			_timerList.Add(LastingTime);
		}

		_updateTimerList();
	}

	/// <summary>
	/// Linear scan, so a laser is tracked at most once until the lists are cleared.
	/// </summary>
	private bool _isAlreadyInList(Killer fireball)
	{
		foreach(Killer cb in _closeLaserList)
		{
			if(cb == fireball)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// For example, LastingTime 1.5 adds to _count after about 1.5 seconds of qualifying frames.
	/// With goal 3, the third expired timer completes the mission.
	/// </summary>
	private void _updateTimerList()
	{
		for(int i = 0; i < _timerList.Count; ++i)
		{
			if(_timerList[i] > 0.0f)
			{
				_timerList[i] -= Time.deltaTime;
				if(_timerList[i] <= 0.0f)
				{
					_count++;
					if(_count >= _goalQuanity)
					{
						SetState(RoDMissionState.MS_COMPELETE);
					}
				}
			}
		}
	}
};

[System.Serializable]
public class RoDMCloseBrushWithFireBall : RoDMission
{
	[SerializeField]
	public float Distance;
	[SerializeField]
	public float LastingTime;
	/// <summary>
	/// Parallel lists: index i holds the remaining countdown for the Killer at the same index.
	/// </summary>
	List<float> _timerList = new List<float>();
	List<Killer> _closeBallList = new List<Killer>();


	public override void OnInit()
	{
		base.OnInit();
		_timerList.Clear();
		_closeBallList.Clear();
	}
    
    public  override void Reset()
	{
		base.Reset();
		_timerList.Clear();
		_closeBallList.Clear();
	}

	public override void OnGameEvent(GameEvent ge, GameEventParam ep)
	{
		base.OnGameEvent(ge, ep);
		if(ge == GameEvent.GE_RESTART)
		{
			_timerList.Clear();
			_closeBallList.Clear();
		}
		if(ge == GameEvent.GE_EXITROOM)
		{
			_timerList.Clear();
			_closeBallList.Clear();
		}
	}

	private bool _isAlreadyInList(Killer fireball)
	{
		foreach(Killer cb in _closeBallList)
		{
			if(cb == fireball)
			{
				return true;
			}
		}
		return false;
	}

	private void _updateTimerList()
	{
		for(int i = 0; i < _timerList.Count; ++i)
		{
			if(_timerList[i] > 0.0f)
			{
				_timerList[i] -= Time.deltaTime;
				if(_timerList[i] <= 0.0f)
				{
					_count++;
					if(_count >= _goalQuanity)
					{
						SetState(RoDMissionState.MS_COMPELETE);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs only while current, in an UmbrellaRoom and with a living character. Countdowns advance
	/// only on frames that pass these checks.
	/// </summary>
	public override void OnUpdate()
	{
		base.OnUpdate();
		if(_ms != RoDMissionState.MS_CURRENT)
		{
			return;
		}
        
        UmbrellaRoom umbrellaRoom = SingletonBehaviour<GameController>.Instance().GetActiveRoom() as UmbrellaRoom;
		if(null == umbrellaRoom)
        	return;

		CharacterBase character = SingletonBehaviour<GameController>.Instance().GetCharacter();
        if(character == null)
            return;
		if(character.IsDead())
			return;
        
		// Every Killer component under the room is a candidate. Only the nearest one, if closer
		// than Distance, is tracked.
		Killer[] ghosts = umbrellaRoom.GetComponentsInChildren<Killer>();
		float nearestDistance = float.MaxValue;
		Killer nearestFireBall = null;
		foreach(Killer g in ghosts)
		{
			float ditance = Vector3.Distance(g.transform.position, character.transform.position);
			if(ditance < nearestDistance)
			{
				nearestDistance = ditance;
				nearestFireBall = g;
			}
		}

		if(nearestDistance < Distance && nearestFireBall != null && !_isAlreadyInList(nearestFireBall))
		{
			_closeBallList.Add(nearestFireBall);
			_timerList.Add(LastingTime);
		}

		_updateTimerList();
	}
};
