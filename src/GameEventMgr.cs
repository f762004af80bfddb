/*
 * Forwards each game event and its parameter to the MissionManager on the global object, and does
 * nothing when that object or component is missing.
 */
using UnityEngine;

public class GameEventMgr : Singleton<GameEventMgr>
{
	private GameEventMgr() {}

	public void SendEvent(GameEvent ge, GameEventParam ep)
	{
        GameObject goLobal = GameManager.Instance().GetGlobal();
        if(goLobal != null)
        {
            MissionManager missionMgr = goLobal.GetComponent<MissionManager>();
            if (missionMgr)
            {
                missionMgr.OnGameEvent(ge, ep);
            }
        }
	}
}
