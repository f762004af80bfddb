// Stands in for the Android local-notification plugin's Notification: holds what would be shown.
using UnityEngine;

public class Notification
{
    readonly string m_smallIcon, m_title, m_text;
    string m_contentInfo;
    bool m_sound, m_sticky;
    long[] m_vibrate;
    Color32 m_lights;
    Texture2D m_largeIcon;
    int m_number = 1;

    public Notification(string smallIcon, string title, string text)
    {
        m_smallIcon = smallIcon;
        m_title = title;
        m_text = text;
    }

    public void SetContentInfo(string contentInfo) { m_contentInfo = contentInfo; }
    public void EnableSound(bool enable) { m_sound = enable; }
    public void SetVibrate(long[] pattern) { m_vibrate = pattern; }
    /// <summary>
    /// onMs and offMs are dropped here, whereas Android's notification builder uses them as the
    /// light's on and off blink times.
    /// </summary>
    public void SetLights(Color32 color, int onMs, int offMs) { m_lights = color; }
    public void SetLargeIcon(Texture2D icon) { m_largeIcon = icon; }
    public void SetNumber(int number) { m_number = number; }
    public void SetSticky(bool sticky) { m_sticky = sticky; }

    public override string ToString()
    {
        return "\"" + m_title + "\" \"" + m_text + "\" (" + m_contentInfo + ", icon " + m_smallIcon +
            (m_largeIcon != null ? "/" + m_largeIcon.name : "") + ", number " + m_number +
            (m_sound ? ", sound" : "") + (m_vibrate != null ? ", vibrate" : "") +
            ", lights " + m_lights.r + "," + m_lights.g + "," + m_lights.b + (m_sticky ? ", sticky" : "") + ")";
    }
}
