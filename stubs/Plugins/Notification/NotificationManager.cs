// Stands in for the Android local-notification plugin's NotificationManager: writes to the log what would be scheduled or cancelled.
using UnityEngine;

public static class NotificationManager
{
    public static void ShowNotification(int id, Notification notification, long delayMs, long repeatMs)
    {
        Debug.Log("NotificationManager: notification " + id + " scheduled in " + delayMs / 1000 + " s" +
            (repeatMs > 0 ? ", every " + repeatMs / 1000 + " s" : "") + ": " + notification);
    }

    public static void Cancel(int id)
    {
        Debug.Log("NotificationManager: notification " + id + " cancelled");
    }
}
