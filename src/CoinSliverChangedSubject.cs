using UnityEngine;

/// <summary>
/// Raised by CoinsInGame when the in-run silver (Sliver) coin count changes. Subscribing invokes the new
/// handler at once, so observers start with the current state.
/// </summary>
public class CoinSliverChangedSubject : Subject
{
    public delegate void EventHandler();
    private EventHandler m_onNotify = null;

    public event EventHandler OnNotify
    {
        add
        {
            m_onNotify += value;
            // Runs only this handler, not those already subscribed.
            value();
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
