/*
 * Relays each player event to the handlers attached to onSendEvent. With none attached, SendEvent
 * does nothing.
 */
using UnityEngine;
using System;

public class PlayerEventMgr : Singleton<PlayerEventMgr>
{
    private PlayerEventMgr()
    {
    }
    
    public void SendEvent(PlayerEventParam ep)
    {
		if(onSendEvent != null)
        {
	        onSendEvent(ep);
	    }
    }
    public Action<PlayerEventParam> onSendEvent = null;
}
