/*
 * Mission that detects the character swimming between two piranhas in a piranha tank and sends
 * each case as a PE_SWIMBETWEENPIRANHA player event. On each update in the goal state it collects
 * the piranhas passed since the previous update. It sends an event for pairs passed together with
 * the character between them, and for pairs made of one earlier and one new piranha. The earlier
 * batch is kept until replaced and is cleared on restart and room exit.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//swim between piranhas
[Serializable]
public class RoDMSwimBetweenPiranha : RoDMission
{
	/// <summary>
	/// Greatest vertical distance for a piranha to count as passed and for two piranhas to count as
	/// a pair.
	/// </summary>
	const float LimitDistance = 3.0f;
	
	//restart cache
	bool _validLastPiranha = false;
	/// <summary>
	/// Character x at the previous check. Starting at float.MinValue lets the first check accept
	/// every piranha left of the character.
	/// </summary>
	float _lastChaPosX = float.MinValue;
	/// <summary>
	/// One passed piranha: its y, and whether the character was above it when passing.
	/// </summary>
	private struct PastByInfo
	{
		public bool _isabove;
		public float _piranhaPosY;
	}
	List<PastByInfo> _lastPastByInfoList = new List<PastByInfo>();
	
	public RoDMSwimBetweenPiranha()
	{
	}
	
	public override void OnGameEvent(GameEvent ge,GameEventParam ep)
	{
		base.OnGameEvent(ge,ep);
		
		if(ge == GameEvent.GE_RESTART)
		{
			_validLastPiranha = false;
			_lastPastByInfoList.Clear();
		}
		if(ge == GameEvent.GE_EXITROOM)
		{
			_validLastPiranha = false;
			_lastPastByInfoList.Clear();
		}
	}
	
	//check past between
	void _checkPastBetween()
	{
		CharacterBase character = GameController.Instance().GetCharacter();
		if(character == null)
		{
			return;
		}
		if(character.IsDead())
		{
			return;
		}
		
		PiranhaTank tank = GameController.Instance().GetActiveRoom() as PiranhaTank;
		if(tank == null)
		{
			return;
		}
		
		Piranha[] piranhalist = tank.GetComponentsInChildren<Piranha>();
		List<PastByInfo> pastbylist = new List<PastByInfo>();
		pastbylist.Clear();
		
		float chaX = character.transform.position.x;
		float chaY = character.transform.position.y;
		
		foreach(Piranha piranha in piranhalist)
		{
			float piranhaX = piranha.transform.position.x;
			float piranhaY = piranha.transform.position.y;
			
			// A piranha counts as passed when its x lies strictly between the previous and current
			// character x, so only rightward movement passes anything. It must also lie under 3
			// units away vertically.
			if(piranhaX > _lastChaPosX && 
			   piranhaX < chaX &&
			   Mathf.Abs(piranhaY-chaY) < LimitDistance &&
			   _canBeLast(piranhaY,chaY))
			{
				PastByInfo info = new PastByInfo();
				info._piranhaPosY = piranhaY;
				info._isabove = false;
				// At equal heights _isabove stays false.
				if(chaY > piranha.transform.position.y)
				{
					info._isabove = true;
				}
				pastbylist.Add(info);
			}
		}
		// This is stored even when nothing was passed, so the next check looks only at new ground.
		_lastChaPosX = chaX;
		
		if(pastbylist.Count == 0)
		{
			return;
		}
		
		//check multi piranhas can be pastby
		if(pastbylist.Count > 1)
		{
			_checkMultiPiranhaPastBy(chaY, pastbylist);
		}
		
		// Every pair of one stored and one new piranha is tested, so two stored against two new
		// can send up to four events.
		if(_validLastPiranha)
		{
			for(int i=0; i<_lastPastByInfoList.Count; i++)
			{
				for(int j=0; j<pastbylist.Count; j++)
				{
					if(_isBetween(chaY,
					              _lastPastByInfoList[i]._isabove,
					              _lastPastByInfoList[i]._piranhaPosY,
					              pastbylist[j]._piranhaPosY))
					{
						PlayerEventParam pep = new PlayerEventParam();
						pep.pe = RoDPlayerEvent.PE_SWIMBETWEENPIRANHA;
						pep.chaid = character.GetCharacterID();
						Singleton<PlayerEventMgr>.Instance().SendEvent(pep);
					}
				}
			}
		}
		
		// The list is replaced only when something was passed, which keeps the previous batch
		// across updates that pass nothing.
		if(pastbylist.Count > 0)
		{
			_lastPastByInfoList.Clear();
			_lastPastByInfoList = pastbylist;
			_validLastPiranha = true;
		}
	}
	
	/// <summary>
	/// With no stored batch any piranha is accepted. A stored entry rejects the new piranha only if
	/// the character has switched sides and the two piranhas are 3 or more apart vertically.
	/// Switching sides means above the stored one and now below the new one, or the reverse. The
	/// result is false only when every stored entry rejects.
	/// </summary>
	private bool _canBeLast(float ycurpiranha,float ycurcha)
	{
		if(_lastPastByInfoList.Count == 0)
		{
			return true;			
		}
		
		bool canbelast = false;
		for(int j=0; j<_lastPastByInfoList.Count; j++)
		{
			canbelast = true;
			
			if(_lastPastByInfoList[j]._isabove &&
			   ycurcha < ycurpiranha)
			{
				if(Mathf.Abs(_lastPastByInfoList[j]._piranhaPosY - ycurpiranha) < LimitDistance)
				{
					return true;
				}
				else
				{
					canbelast = false;
				}
			}
			
			if(_lastPastByInfoList[j]._isabove == false &&
			   ycurcha > ycurpiranha)
			{
				if(Mathf.Abs(_lastPastByInfoList[j]._piranhaPosY - ycurpiranha) < LimitDistance)
				{
					return true;
				}
				else
				{
					canbelast = false;
				}
			}
			if(canbelast)
			{
				return true;			
			}
		}
		
		return false;
	}
	
	//test y between y1 & y2
	private bool _isBetween(float testy,float y1,float y2)
	{
		bool isbetween = false;
		// Example: y1 1, y2 3 and testy 2 give true, while y1 0 and y2 4 give false because they
		// are 4 apart.
		if(y1 > y2)
		{
			if(testy < y1 && testy > y2 &&
			   y1-y2 < LimitDistance)
			{
				isbetween = true;
			}
		}
		else
		{
			if(testy > y1 && testy < y2 &&
			   y2-y1 < LimitDistance)
			{
				isbetween = true;
			}
		}
		
		return isbetween;
	}
	
	//chaY between two ys
	private bool _isBetween(float chay, bool isaboveLastY, float lasty, float cury)
	{
		bool isbetween = false;
		
		// Example: the character was above a piranha at y 2 and is now below one at y 4; 4 − 2 is
		// under 3, so it swam between them. The gap is signed, so only a difference in that
		// direction is limited.
		if(isaboveLastY)
		{
			if(chay < cury &&
			   cury-lasty < LimitDistance)
			{
				isbetween = true;
			}
		}
		else
		{
			if(chay > cury &&
			   lasty-cury < LimitDistance)
			{
				isbetween = true;
			}
		}
		
		return isbetween;
	}
	
	private void _checkMultiPiranhaPastBy(float chaPosY,List<PastByInfo> pastByPiranhaList)
	{
		if(pastByPiranhaList.Count < 2)
		{
			return;
		}
		
		// Each unordered pair is tested once, so three piranhas give three tests and up to three
		// events.
		for(int i=0; i<pastByPiranhaList.Count-1; i++)
		{
			for(int j=i+1; j<pastByPiranhaList.Count; j++)
			{
				if(_isBetween(chaPosY,
				   pastByPiranhaList[i]._piranhaPosY,
				   pastByPiranhaList[j]._piranhaPosY))
				{
					PlayerEventParam pep = new PlayerEventParam();
					pep.pe = RoDPlayerEvent.PE_SWIMBETWEENPIRANHA;
					CharacterBase character = GameController.Instance().GetCharacter();
					if(character != null)
					{
						pep.chaid = character.GetCharacterID();
					}
					Singleton<PlayerEventMgr>.Instance().SendEvent(pep);
				}
			}
		}
	}
	
	//internal use
	public override void OnUpdate()
    {
        base.OnUpdate();
		
        switch(_ms)
		{
		// Detection runs only in the goal state.
		case RoDMissionState.MS_GOAL:
			_checkPastBetween();
			break;
		}
    }
	
}
