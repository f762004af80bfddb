/*
 * Mission whose target is the number of coins in the current boxing ring. On room entry in the
 * goal state, it sums CoinNumber over the ring's coin sequences and uses the sum as _goalQuanity.
 * Restarting or leaving a room sets _count back to 0.
 */
using UnityEngine;
using System;


[Serializable]
public class RoDMGetAllCoinsInBoxing : RoDMission
{
	public RoDMGetAllCoinsInBoxing()
	{
	}
	
	public override void OnInit()
    {
		// This does not call base.OnInit, and it starts with a default target of 14.
		_count = 0;
		_goalQuanity = 14;
    }
    
    public override void OnGameEvent(GameEvent ge,GameEventParam ep)
    {
        base.OnGameEvent(ge,ep);
		
        switch(_ms)
        {
        case RoDMissionState.MS_GOAL:
			if(ge == GameEvent.GE_RESTART)
			{
				_count = 0;
			}
			if(ge == GameEvent.GE_EXITROOM)
			{
				_count = 0;
			}
			if(ge == GameEvent.GE_ENTERROOM)
			{
				int totalCoins = 0;
				BoxingRing br = GameController.Instance().GetActiveRoom() as BoxingRing;
				if(br != null)
				{
					CoinSequence[] bcss = br.GetComponentsInChildren<CoinSequence>();
					foreach(CoinSequence cs in bcss)
					{
						totalCoins += cs.CoinNumber;
					}
				}
				
				// A room that is not a boxing ring, or one with no coins, keeps the previous
				// target.
				if(totalCoins > 0)
				{
					_goalQuanity = totalCoins;
				}
			}
            break;
        case RoDMissionState.MS_COMPELETE:
            break;
        default:
            break;
        }
    }
	
}
