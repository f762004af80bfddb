/*
 * Mission that counts goal events in rooms 2, 6 or 15 and completes when the count reaches
 * _goalQuanity. Goal events in other rooms are ignored, and cooldown counts completed missions
 * until they exceed numMissionsToBeCleared.
 */
using UnityEngine;
using System;

//entered specific rooms out of water
[Serializable]
public class RoDMOutOfWater : RoDMission
{
	public RoDMOutOfWater()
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
            if(ep.pe == _missionParams._goal.playerEvent && CheckEvent(ep))
            {
				if(ep.roomid == 2 || ep.roomid == 6 || ep.roomid == 15)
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
