/*
 * Mission that counts goal events whose paramN is 3 and completes at _goalQuanity. Other paramN
 * values are ignored. In cooldown it counts completed missions and returns to the pool once they
 * exceed numMissionsToBeCleared.
 */
using UnityEngine;
using System;

[Serializable]
public class RoDMGoldCoin : RoDMission
{
	public RoDMGoldCoin()
	{
	}
	
	public override void OnPlayerEvent(PlayerEventParam ep)
    {
        switch(_ms)
        {
        case RoDMissionState.MS_INACTIVE:
            base.OnPlayerEvent(ep);
            break;
        case RoDMissionState.MS_GOAL:
            if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep) && ep.paramN == 3)
            {
                _count++;
                if(_count >= _goalQuanity)
                {
                    SetState(RoDMissionState.MS_COMPELETE);
                }
            }
            break;
        case RoDMissionState.MS_COOLDOWN:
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
