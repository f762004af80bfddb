/*
 * Relays a parameterless notification to handlers added through OnNotify each time Notify runs;
 * adding a handler does not call it.
 */
using UnityEngine;

public class LoadingCompletedSubject : Subject
{
    public delegate void EventHandler();
    private EventHandler m_onNotify = null;

    public event EventHandler OnNotify
    {
        add
        {
            m_onNotify += value;
        }
        remove
        {
            m_onNotify -= value;
        }
    }

    public override void Notify()
    {
        if (null != m_onNotify)
        {
            m_onNotify();
        }
    }
}
