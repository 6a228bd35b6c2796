// Stands in for the device's local notification service: keeps the list of scheduled notifications and logs changes.
using System;
using System.Collections.Generic;

public static class GameNotificationServices
{
    public class GameNotification
    {
        public DateTime fireUTCDate;
        public int badgeCount;
        public string alertBody;

        // The id and type matter only to the device's service.
        public GameNotification(int id, int type)
        {
        }
    }

    public static readonly List<GameNotification> Scheduled = new List<GameNotification>();

    public static void RegisterForNotifications()
    {
    }

    public static void ScheduleLocalNotification(GameNotification notification)
    {
        Scheduled.Add(notification);
        UnityEngine.Debug.Log("Notification scheduled for " + notification.fireUTCDate.ToString("u") + ": " + notification.alertBody);
    }

    public static void CancelAllLocalNotifications()
    {
        UnityEngine.Debug.Log("Notifications cancelled");
        Scheduled.Clear();
    }

    // Clears the delivered notifications; none are shown here.
    public static void ClearLocalNotifications()
    {
    }
}
