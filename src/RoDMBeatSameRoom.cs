/*
 * Mission that completes when any single room has had the goal event _goalQuanity times. Per-room
 * beat counts sit in a list of structs, and progress is the highest count over _goalQuanity. When
 * _goal.runs is positive the counts are wiped after that many restarts, so they must build up
 * within that window of runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//beat rooms
[Serializable]
public class RoDMBeatSameRoom : RoDMission
{
	//restart cache
	private struct BeatCount
	{
		/// <summary>
		/// Count for one room id, which rises only through IncBeatTime.
		/// </summary>
		public int roomid;
		private int _beatTimes;
		public int BeatTimes{get {return _beatTimes;}}
		
		public void IncBeatTime()
		{
			_beatTimes++;
		}
	}
	/// <summary>
	/// One entry per room id, in first-seen order. Cleared on init, on reset and when the run
	/// window rolls over.
	/// </summary>
	List<BeatCount> _beatRooms = new List<BeatCount>();
	
    public RoDMBeatSameRoom()
    {
    }
	
	public override void OnInit()
    {
		base.OnInit();
		_beatRooms.Clear();
    }
    
    public override void Reset()
    {
		base.Reset();
		_beatRooms.Clear();
    }
	
	public override float GetMissionProgress()
	{
		// Example: counts of 2 and 4 against a quantity of 8 report 0.5.
		return (float)getGreatestBeatRoomCnt()/_goalQuanity;
	}
	
	public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
		// Example with runs 3: the first three restarts set _nRuns to 1, 2 and 3. The fourth goes
		// past 3, so _nRuns becomes 1 and the counts are cleared.
		if(ge == GameEvent.GE_RESTART && _missionParams._goal.runs > 0)
		{
			_nRuns++;
			if(_nRuns > _missionParams._goal.runs)
			{
				_nRuns = 1;
				_beatRooms.Clear();
			}
		}
    }
	
	private void addBeatRoom(int roomid)
	{
		for(int i=0; i<_beatRooms.Count; i++)
		{
			if(_beatRooms[i].roomid == roomid)
			{
				// The list indexer returns a copy of the struct, so the copy is raised and stored
				// back. Calling IncBeatTime on the indexer result directly would change only a
				// temporary.
				BeatCount beatCount = _beatRooms[i];
				beatCount.IncBeatTime();
				_beatRooms[i] = beatCount;
				return;
			}
		}
		
		// A room seen for the first time starts with one beat.
		BeatCount newBeatCount = new BeatCount();
		newBeatCount.roomid = roomid;
		newBeatCount.IncBeatTime();
		_beatRooms.Add(newBeatCount);
	}
	
	private int getGreatestBeatRoomCnt()
	{
		int greatcnt = 0;
		foreach(BeatCount bc in _beatRooms)
		{
			if(bc.BeatTimes > greatcnt)
			{
				greatcnt = bc.BeatTimes;
			}
		}
		return greatcnt;
	}
	
	public override void OnPlayerEvent(PlayerEventParam ep)
	{
        switch(_ms)
         {
        case RoDMissionState.MS_INACTIVE:
			base.OnPlayerEvent(ep);
			break;
        case RoDMissionState.MS_GOAL:
			//check condition
			if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep))
			{
				addBeatRoom(ep.roomid);
				
				if(getGreatestBeatRoomCnt() >= _goalQuanity)
				{
					SetState(RoDMissionState.MS_COMPELETE);
				}
			}
			break;
        case RoDMissionState.MS_COOLDOWN:
			if(ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
			{
				// As in the other missions, cooldown ends after more than numMissionsToBeCleared
				// completed missions.
				_cooldownCompleteMissionCount++;
				if(_cooldownCompleteMissionCount > _missionParams._cooldownPeriod.numMissionsToBeCleared)
				{
					SetState(RoDMissionState.MS_POOL);
				}
			}
            break;
        }
        
	}
}
