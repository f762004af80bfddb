/*
 * Mission that counts goal events only while the character's special state is
 * SCS_BEINGSHOTBYBARREL, completing at _goalQuanity. With no character the event is ignored.
 * Inactive events go to the base class, and cooldown counts completed missions.
 */
using UnityEngine;
using System;

[Serializable]
public class RoDMShotToBreakDoor : RoDMission
{
	public RoDMShotToBreakDoor()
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
				CharacterBase cb = GameController.Instance().GetCharacter();
				if(cb != null)
				{
					if(cb.SpecialState == CharacterBase.eSpecialCharState.SCS_BEINGSHOTBYBARREL)
					{
						_count++;
						if(_count >= _goalQuanity)
						{
							SetState(RoDMissionState.MS_COMPELETE);
						}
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
