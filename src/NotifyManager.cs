/*
 * Schedules and cancels local notifications on Android through NotificationManager, and reports
 * the iOS major version. Notification first cancels any pending notification with the same id. It
 * then builds one with sound, a vibration pattern, red lights, an optional large icon and a count,
 * and shows it after the given delay.
 */
using UnityEngine;
using System;
using System.Text;

public class NotifyManager : Singleton<NotifyManager>
{	
	public Texture2D LargeIcon;
	
	private string _contentTitle = null;
	private string _contentText = null;
	private bool _sticky = false;
	private int _number = 1;
	
	private NotifyManager()
	{
	}
	
	public void Notification(string title, string content, long timeDelay, int notificationId = 1)
    {
		//here we set a notification
		if (Application.platform == RuntimePlatform.Android)
        {
            //remove the notification first
            CancelNotification(notificationId);

            _contentTitle = title;
			_contentText = content;
			
			Notification notification = new Notification("app_icon",_contentTitle,_contentText);
            notification.SetContentInfo("Rooms Of Doom");

			notification.EnableSound(true);
            				
			notification.SetVibrate(new long[]{200,100,100,200,200,100});
			
			notification.SetLights(new Color32 (255,0,0,255),500,500);

			if(LargeIcon != null)
			{
				notification.SetLargeIcon(LargeIcon);
			}
			
			// The number is set only above 1, so a single notification shows no count.
			if(_number > 1)
			{
				notification.SetNumber(_number);
			}
			notification.SetSticky(_sticky);
            
			// The delay comes in as seconds and is passed on as milliseconds, so a timeDelay of 60
			// becomes 60000.
			NotificationManager.ShowNotification(notificationId, notification, timeDelay*1000, -1);
        }
    }


    public void RequestRegisterForNotifications()
    {
    }

    /// <summary>
    /// Parses the major version (the text before the first '.') after removing the "iPhone OS " prefix;
    /// a non-numeric value there leaves 0.
    /// </summary>
    public static float iOSVersion
    {
        get
        {
            float outVersion = -1;
            var strOSVersion = SystemInfo.operatingSystem;
            strOSVersion = strOSVersion.Replace("iPhone OS ", string.Empty);
            int dotIndex = strOSVersion.IndexOf('.');
            // Example: "iPhone OS 9.3" becomes "9.3", the dot is at index 1, and "9" parses to 9.
            // With no dot the whole remaining text is parsed.
            float.TryParse(dotIndex > 0 ? strOSVersion.Substring(0, dotIndex) : strOSVersion, out outVersion);
            return outVersion;
        }
    }

    public void ForceCancelNotification()
    {
        string timestr = PlayerPrefs.GetString("GiftNotificationTime");

        // PlayerPrefs.GetString returns an empty string for a missing key, so nothing saved means
        // an early return. A saved value that DateTime.Parse cannot read throws.
        if(timestr.Equals(string.Empty))
        {
            return;
        }
        
        DateTime saveTime = DateTime.Parse (timestr);
        DateTime now = DateTime.Now;
        if(DateTime.Compare(now,saveTime) >= 0)
        {
        }
    }

    public void CancelNotification(int notificationId = 0)
    {
        // Id 0 cancels only ids 1, 2 and 3. Any other id cancels just that one.
        if (notificationId == 0)
        {
            //cancel all
            NotificationManager.Cancel(1);
            NotificationManager.Cancel(2);
            NotificationManager.Cancel(3);
        }
        else
        {
            NotificationManager.Cancel(notificationId);
        }
    }
}
