// Stands in for the device's local notification service: keeps the list of scheduled notifications.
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
    }

    public static void CancelAllLocalNotifications()
    {
        _scheduled.Clear();
    }

    public static void ClearLocalNotifications()
    {
        _scheduled.Clear();
    }
}
