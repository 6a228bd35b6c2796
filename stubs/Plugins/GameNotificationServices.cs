// Stands in for the device's local notification service: keeps the list of scheduled notifications and logs changes.
using System;
using System.Collections.Generic;

public static class GameNotificationServices
{
    public class GameNotification
    {
        public readonly int id;
        public readonly int type;
        public DateTime fireUTCDate;
        public int badgeCount;
        public string alertBody;

        public GameNotification(int id, int type)
        {
            this.id = id;
            this.type = type;
        }
    }

    private static readonly List<GameNotification> _scheduled = new List<GameNotification>();

    public static IList<GameNotification> Scheduled { get { return _scheduled.AsReadOnly(); } }

    public static void RegisterForNotifications()
    {
    }

    public static void ScheduleLocalNotification(GameNotification notification)
    {
        _scheduled.Add(notification);
        UnityEngine.Debug.Log("Notification scheduled for " + notification.fireUTCDate.ToString("u") + ": " + notification.alertBody);
    }

    public static void CancelAllLocalNotifications()
    {
        UnityEngine.Debug.Log("Notifications cancelled");
        _scheduled.Clear();
    }

    public static void ClearLocalNotifications()
    {
        _scheduled.Clear();
    }
}
