/*
 * Mission that counts goal events and completes on the player's death only if the count equals
 * _goalQuanity exactly. Progress is all or nothing.
 */
using UnityEngine;
using System;

[Serializable]
public class RoDMExactNumberCoins : RoDMission
{
	public RoDMExactNumberCoins()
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
            if(ep.pe == _missionParams._goal.playerEvent)
            {
                if(CheckEvent(ep))
                {
                    _count++;
                }
            }
            else if(ep.pe == RoDPlayerEvent.PE_DIE)
            {
                // Example with a quantity of 10: dying at 10 completes, while dying at 9 or 11
                // does not, and nothing here lowers the count again.
                if(_count == _goalQuanity)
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
	
	public override float GetMissionProgress()
	{
		if(_ms == RoDMissionState.MS_COMPELETE)
		{
			return 1.0f;
		}
		return 0.0f;
	}
}
