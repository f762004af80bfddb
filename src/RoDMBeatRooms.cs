/*
 * Mission that needs _goalQuanity runs, each with at least _goaly goal events passing CheckEvent.
 * A per-run counter caps at _goaly and raises _count once when it gets there. A restart after a
 * run that fell short wipes _count, so qualifying runs must come back to back.
 */
using UnityEngine;
using System;

//beat rooms
[Serializable]
public class RoDMBeatRooms : RoDMission
{
	//restart cache
	int _nBeatRoomCountInRun = 0;
	
    public RoDMBeatRooms()
    {
    }
	
	public override void OnInit()
    {
		base.OnInit();
		_nBeatRoomCountInRun = 0;
    }
    
    public override void Reset()
    {
		base.Reset();
		_nBeatRoomCountInRun = 0;
    }
    
    public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
		if(ge == GameEvent.GE_RESTART)
		{
			// Example with _goaly 3 and _goalQuanity 2: a run of 3 sets _count to 1. A later run
			// of 2 followed by a restart sets it back to 0.
			if(_nBeatRoomCountInRun < _goaly)
			{
				_count = 0;
			}
			_nBeatRoomCountInRun = 0;
		}
    }
	
	public override void OnPlayerEvent(PlayerEventParam ep)
	{
        switch(_ms)
        {
        case RoDMissionState.MS_INACTIVE:
			base.OnPlayerEvent(ep);
			break;
        case RoDMissionState.MS_GOAL:
			// The cap stops later events in the same run from counting, so _count rises at most
			// once per run.
			if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep) &&
			   _nBeatRoomCountInRun < _goaly)
			{
				_nBeatRoomCountInRun++;
				if(_nBeatRoomCountInRun == _goaly)
				{
					_count++;
					if(_count >= _goalQuanity)
					{
						SetState(RoDMissionState.MS_COMPELETE);
					}
				}
			}
			break;
        case RoDMissionState.MS_COOLDOWN:
			// Cooldown counts completed missions and returns to the pool only after more than
			// numMissionsToBeCleared.
			if(ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
			{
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
