/*
 * Mission that counts passes across a closed boxing ring. A goal event with paramN 0 arms a flag,
 * and a later one with paramN 1 counts a pass and disarms it. The flag is cleared on restart, room
 * entry, init and reset, and the mission completes when the count reaches _goalQuanity.
 */
using UnityEngine;
using System;

//hit edges of boxing ring
[Serializable]
public class RoDMHitEdgesBoxingRing : RoDMission
{
	//restart cache
	bool _bFlagHitLeftEdge = false;
    
    public RoDMHitEdgesBoxingRing()
    {
    }
    
    public override void OnInit()
    {
        base.OnInit();
		_bFlagHitLeftEdge = false;
    }
    
    public override void Reset()
    {
		base.Reset();
		_bFlagHitLeftEdge = false;
    }
	
    public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
		if(ge == GameEvent.GE_RESTART)
		{
			_bFlagHitLeftEdge = false;
		}
		if(ge == GameEvent.GE_ENTERROOM)
		{
			_bFlagHitLeftEdge = false;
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
			if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep))
			{
				// Events outside a boxing ring, or while its stage is open, are ignored and leave
				// the flag unchanged.
				BoxingRing br = GameController.Instance().GetActiveRoom() as BoxingRing;
				//boxing must closed
				if(br != null && br.IsStageClosed())
				{
					if(ep.paramN == 0) //left edge
					{
						_bFlagHitLeftEdge = true;
					}
					else if(ep.paramN == 1 && _bFlagHitLeftEdge)
					{
						_count++;
						_bFlagHitLeftEdge = false;
					}
					
					if(_count >= _goalQuanity)
					{
						SetState(RoDMissionState.MS_COMPELETE);
					}
				}
			}
			break;
        case RoDMissionState.MS_COOLDOWN:
			if(ep.pe == RoDPlayerEvent.PE_COMPLETEMISSION)
			{
				// Cooldown counts completed missions until they exceed numMissionsToBeCleared.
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
