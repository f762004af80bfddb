/*
 * Mission that completes when the player leaves action zone 15 with no goal event since the last
 * restart or room entry. OnPlayerEvent sets an agitated flag on each goal event in the goal state.
 * OnGameEvent clears the flag on restart and room entry and checks it on the zone exit, and
 * progress is all or nothing.
 */
using UnityEngine;
using System;

//tentacles 15 not agitated
[Serializable]
public class RoDMNoneTentaclesAgitated : RoDMission
{
	//restart cache
	bool _bAgitated = false;
	
    public RoDMNoneTentaclesAgitated()
    {
    }
    
    public override void OnInit()
    {
        base.OnInit();
		_bAgitated = false;
    }
    
    public override void Reset()
    {
        base.Reset();
		_bAgitated = false;
    }
    
    public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
		if(ge == GameEvent.GE_RESTART)
		{
			_bAgitated = false;
		}
		if(ge == GameEvent.GE_ENTERROOM)
		{
			_bAgitated = false;
		}
		// Completion is tested only on leaving zone 15 in the goal state. Leaving other zones, or
		// leaving while in another state, has no effect.
		if(ge == GameEvent.GE_EXITACTIONZONE 
			&& ep._nParam == 15 //tentacle game
			&& !_bAgitated
			&& _ms == RoDMissionState.MS_GOAL)
		{
			SetState(RoDMissionState.MS_COMPELETE);
		}
    }
	
	public override float GetMissionProgress()
	{
		if(_ms == RoDMissionState.MS_COMPELETE)
		{
			return 1.0f;
		}
		return 0.0f;
	}
	
	public override void OnPlayerEvent(PlayerEventParam ep)
    {
        switch(_ms)
        {
        case RoDMissionState.MS_INACTIVE:
            base.OnPlayerEvent(ep);
            break;
        case RoDMissionState.MS_GOAL:
            // Any goal event passing CheckEvent marks agitation. Nothing is counted here, so
            // _goalQuanity plays no part in this mission.
            if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep))
            {
				_bAgitated = true;
            }
            break;
        case RoDMissionState.MS_COOLDOWN:
            if(ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
            {
                // Once completed missions in cooldown exceed numMissionsToBeCleared, the mission
                // goes back to the pool.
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
