/*
 * Mission that completes when the goal event fires in room 1, 5 or 10 with no coin event since the
 * player last entered a room. A flag set by coin events is cleared on room entry, init and reset,
 * and progress is all or nothing.
 */
using UnityEngine;
using System;

//beaten a certain room while not hit any coins on the way
[Serializable]
public class RoDMBHitNoCoin : RoDMission
{
	//restart cache data
	bool _bHitCoin = false;
	
    public RoDMBHitNoCoin()
    {
    }
    
    public override void OnInit()
    {
        base.OnInit();
		_bHitCoin = false;
    }
    
    public override void Reset()
    {
		base.Reset();
		_bHitCoin = false;
    }
	
	public override float GetMissionProgress()
	{
		if(_ms == RoDMissionState.MS_COMPELETE)
		{
			return 1.0f;
		}
		return 0.0f; 
	}
	
    public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
		if(ge == GameEvent.GE_ENTERROOM)
		{
			_bHitCoin = false;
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
			// A goal event outside rooms 1, 5 and 10 neither completes the mission nor touches the
			// flag. The coin branch runs only when the event is not the goal event.
			if(ep.pe == _missionParams._goal.playerEvent)
			{
				if(CheckEvent(ep))
				{
					if(ep.roomid == 1 || ep.roomid == 5 || ep.roomid == 10)
					{
						if(!_bHitCoin)
						{
							SetState(RoDMissionState.MS_COMPELETE);
						}
					}
				}
			}
			else if(ep.pe == RoDPlayerEvent.PE_COIN)
			{
				_bHitCoin = true;
			}
			break;
        case RoDMissionState.MS_COOLDOWN:
			// In cooldown each completed mission is counted, and the mission returns to the pool
			// once the count exceeds numMissionsToBeCleared. With 2, the third completion moves
			// it.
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
