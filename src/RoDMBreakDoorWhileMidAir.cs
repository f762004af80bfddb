/*
 * Mission that counts goal events only while the character is idle, jumping, swimming or in the
 * god state, and completes when the count reaches _goalQuanity. Inactive events go to the base
 * class, and cooldown counts completed missions.
 */
using UnityEngine;
using System;

//door break while in mid air
[Serializable]
public class RoDMBreakDoorWhileMidAir : RoDMission
{
	public RoDMBreakDoorWhileMidAir()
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
				// With no character present the event is ignored, not counted.
				if(cb != null)
				{
					//CHECK CONDITIONS
					if(cb.GetState() == CharacterBase.eCharacterState.STATE_IDLE ||
					   cb.GetState() == CharacterBase.eCharacterState.STATE_JUMPING ||
					   cb.GetState() == CharacterBase.eCharacterState.STATE_SWIMMING ||
					   cb.GetState() == CharacterBase.eCharacterState.STATE_GOD)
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
				// The mission returns to the pool once more than numMissionsToBeCleared missions
				// complete during cooldown.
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
