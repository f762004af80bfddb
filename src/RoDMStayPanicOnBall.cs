/*
 * Mission that sums the time carried in paramF by goal events and completes when the sum reaches
 * _goalQuanity. The sum is cleared on restart, room entry, init and reset. Any value of zero or
 * below also clears it, so the time must build up without a break.
 */
using UnityEngine;
using System;

[Serializable]
public class RoDMStayPanicOnBall : RoDMission
{
	//restart cache
	float _timer = 0.0f;
	
    public RoDMStayPanicOnBall()
    {
    }
	
    public override void OnInit()
    {
		base.OnInit();
		_timer = 0.0f;
    }
    
    public override void Reset()
    {
		base.Reset();
		_timer = 0.0f;
    }
    
    public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
		if(ge == GameEvent.GE_RESTART)
		{
			_timer = 0.0f;
		}
		if(ge == GameEvent.GE_ENTERROOM)
		{
			_timer = 0.0f;
		}
    }
	
	public override float GetMissionProgress()
	{
		// After completion this can pass 1: a sum of 5.2 against a goal of 5 reports 1.04.
		return _timer/_goalQuanity;
	}
	
	public override void OnPlayerEvent(PlayerEventParam ep)
	{
        switch(_ms)
        {
        case RoDMissionState.MS_INACTIVE:
			base.OnPlayerEvent(ep);
			break;
        case RoDMissionState.MS_GOAL:
			if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep))
			{
				// Example: 0.5 and 0.5 give 1.0, and a following 0 clears the sum just as a
				// negative value does.
				if(ep.paramF > 0.0f)
				{
					_timer += ep.paramF;
				}
				else //in case of negative value check since input from client cannot be trusted fully
				{
					_timer = 0.0f;
				}
				
				if(_timer >= _goalQuanity)
				{
					SetState(RoDMissionState.MS_COMPELETE);
				}
			}
            break;
        case RoDMissionState.MS_COOLDOWN:
            if(ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
			{
				// Cooldown ends once completed missions exceed numMissionsToBeCleared.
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
