using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Schedules local notifications each time the app pauses and clears them each time the app
/// resumes.
/// </summary>
public class DefaultNotifications : Manager<DefaultNotifications>
{
    public static readonly string NotificationBonusDateTimeStringSaveKey        = "NotificationBonusDateTimeStringSaveKey";
    public static readonly string SpecialPackEnabledSaveKey                     = "SpecialPackEnabledSaveKey";
    public static readonly string SpecialPackBoughtSaveKey                      = "SpecialPackBoughtSaveKey";
    public static readonly string SpecialPackFirstSessionEndTimeSaveKey         = "SpecialPackInitialTimeSaveKey";
    public static readonly string SpecialPackStartAfterSaveKey                  = "SpecialPackStartAfterSaveKey";
    public static readonly string SpecialPackDurationSaveKey                    = "SpecialPackDurationSaveKey";
    public static readonly string LocalNotificationsDaysSaveKey                 = "LocalNotificationsDaysSaveKey";
    /// <summary>
    /// The default reminder schedule, given as day offsets. A stored pref string in the same
    /// comma-separated format replaces it.
    /// </summary>
    public static readonly string LocalNotificationsDays                        = "1,3,7,12,28,56,98";

    /// <summary>
    /// The value is seconds per hour. Days2seg is 86400.
    /// </summary>
    public const int Hour2seg                   = 3600;
    public const int Days2seg                   = Hour2seg * 24;

    private const int _comeBackFirstNotificationTime             = Days2seg;
    private const int _comeBackSecondNotificationTime            = Days2seg * 3;
    private const int _comeBackThirdNotificationTime             = Days2seg * 7;
    private const int _comeBackFourthNotificationTime            = Days2seg * 12;
    private const int _comeBackFifthNotificationTime             = Days2seg * 28;

    /// <summary>
    /// Message text ids to show as notification (localized).
    /// </summary>
    [SerializeField]
    private string[]                   _messageTextIds;

    // Action event
    public System.Action EventScheduleNotifications;

    // Local variables
    private int                     _currentId;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Registrer for generic notifications
        GameNotificationServices.RegisterForNotifications();
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        // Pending notifications are cancelled on startup, so notifications left from the last
        // pause do not stay scheduled alongside new ones.
        base.Awake();

        // Cancel all notifications to prevent wrong increment
        GameNotificationServices.CancelAllLocalNotifications();
    }

    /// <summary>
    /// Called when aplication pause.
    /// </summary>
    /// <param name="paused">If set to <c>true</c> paused.</param>
    private void OnApplicationPause(bool paused)
    {
        // Clear not necessary notifications
        GameNotificationServices.ClearLocalNotifications();
        // Runs on both pause and resume. Resuming leaves nothing scheduled, and pausing
        // reschedules everything from scratch.
        GameNotificationServices.CancelAllLocalNotifications();

        if (paused)
        {
            // Schdule notifications
            ScheduleNotifications();
            // _currentId keeps growing across pauses, and each notification's badge equals its own
            // id.
            ScheduleDailyBonusNotifications();
            ScheduleSpecialPackNotifications();
            SchedulePendingItemsNotifications();

            // Lets other components add their own notifications after the built-in ones.
            if (EventScheduleNotifications != null)
            {
                EventScheduleNotifications();
            }
        }
    }

    /// <summary>
    /// Schedules the notifications.
    /// </summary>
    private void ScheduleNotifications()
    {
        // Get days array
        string daysArrayValue = PlayerPrefs.GetString(LocalNotificationsDaysSaveKey, LocalNotificationsDays);

        // Split in array
        string[] daysArray = daysArrayValue.Split(new char[] { ',' });

        // Go thru array
        foreach (string data in daysArray)
        {
            // Entries that do not parse as integers are skipped. For example, "1,x,7" schedules
            // two reminders, at 1 and 7 days.
            // create temp value
            int value = 0;

            // Convert to int
            if (Int32.TryParse(data, out value))
            {
                // Get time to show message.
                int timeToShow = value * Days2seg;

                // Get a random message
                string message = Localization.Localize(_messageTextIds[UnityEngine.Random.Range(0, _messageTextIds.Length)]);

                // Send notification
                GameNotificationServices.ScheduleLocalNotification(new GameNotificationServices.GameNotification(_currentId++, 2)
                {
                    fireUTCDate = System.DateTime.Now.AddSeconds(timeToShow),        // When to show
                    badgeCount = _currentId - 1,
                    alertBody = message
                });
            }
        }
    }

    /// <summary>
    /// Schedules the daily bonus notifications.
    /// </summary>
    private void ScheduleDailyBonusNotifications()
    {
        // Check if user is eligible
        bool enabled = PlayerPrefs.GetInt("DailyBonusEnabledSaveKey", 0) == 1;

        // Only the value 1 enables the notification. A missing pref counts as disabled.
        if (enabled == false)
        {
            return;
        }

        // The fire time is a delay from now, not a clock time. Pausing at 15:00 fires at 13:00 the
        // next day.
        const int defaultHour = 22;
        int hoursToShow = defaultHour;

        // Get the time
        DateTime now = System.DateTime.Now;

        // create integer for the switch
        int hour = now.Hour;

        // Between midnight and 2am, wait a full day
        if ((hour >= 0) && (hour <= 2))
        {
            // A pause between 00:00 and 02:59 waits 24 hours instead of 22.
            hoursToShow = 24;
        }

        // How many seconds
        int secondsToShow = hoursToShow * Hour2seg;

        // Send notification
        GameNotificationServices.ScheduleLocalNotification(new GameNotificationServices.GameNotification(_currentId++, 3)
        {
            fireUTCDate = System.DateTime.Now.AddSeconds(secondsToShow),        // When to show
            badgeCount = _currentId - 1,
            alertBody = Localization.Localize("dailyBonusNotification")
        });
    }

    /// <summary>
    /// Schedules the special pack notifications.
    /// </summary>
    private void ScheduleSpecialPackNotifications()
    {
        // Check if special pack is enabled
        bool enabled = PlayerPrefs.GetInt(SpecialPackEnabledSaveKey, 0) == 1;

        if (enabled == false)
        {
            return;
        }

        // Obtain special pack parameters
        int startAfterHours  = PlayerPrefs.GetInt(SpecialPackStartAfterSaveKey, 24);
        // Defaults apply when the prefs are missing: the pack starts 24 hours after the first
        // session and lasts 48 hours.
        int durationHours    = PlayerPrefs.GetInt(SpecialPackDurationSaveKey, 48);

        // The first pause fixes the reference time. Later pauses reuse the stored value.
        if (PlayerPrefs.HasKey(SpecialPackFirstSessionEndTimeSaveKey) == false)
        {
            // store in shared preferences
            PlayerPrefs.SetString(SpecialPackFirstSessionEndTimeSaveKey, DateToString(System.DateTime.Now));
            // Saved at once, so the reference time stays fixed even if the app is killed while
            // paused.
            PlayerPrefs.Save();
        }

        // take the data
        System.DateTime firstSession = StringToDate(PlayerPrefs.GetString(SpecialPackFirstSessionEndTimeSaveKey));

        // Take the final time to show starting from the initial session time + start time + duration - 3 hours prior to end the session
        System.DateTime timeToShow = firstSession.AddSeconds((startAfterHours + durationHours - 3) * Hour2seg);

        // If we are later than the time to show, then we can schedule
        if (timeToShow > System.DateTime.Now)
        {
            // With the defaults, this fires 24 + 48 - 3 = 69 hours after the first session.
            // Nothing is scheduled once that time has passed.
            GameNotificationServices.ScheduleLocalNotification(new GameNotificationServices.GameNotification(_currentId++, 4)
            {
                fireUTCDate = timeToShow,        // When to show
                badgeCount = _currentId - 1,
                alertBody = Localization.Localize("specialPackNotification")
            });
        }
    }

    /// <summary>
    /// Schedules the pending items notification.
    /// </summary>
    private void SchedulePendingItemsNotifications()
    {
        // Without the app instance there is no profile, so no egg notifications are scheduled.
        if (Singleton<RunnerApp>.Instance == null)
        {
            return;
        }

        foreach(PendingItem pendingItem in Singleton<RunnerApp>.Instance.PlayerProfile.PendingItems)
        {
            // Items that are already ready get no notification.
            if (pendingItem.IsReady() == false)
            {
                // Send notification
                GameNotificationServices.ScheduleLocalNotification(new GameNotificationServices.GameNotification(_currentId++, 5)
                {
                    fireUTCDate = pendingItem.ReadyTime,       // When egg is ready
                    badgeCount = _currentId - 1,
                    alertBody = Localization.Localize("eggReadyNotification")
                });
            }
        }
    }

    /// <summary>
    /// Convert a string in a DateTime.
    /// </summary>
    /// <param name="date">Date.</param>
    private DateTime StringToDate(string date)
    {
        // Parses with the invariant culture, matching the format written by DateToString.
        return DateTime.Parse(date, CultureInfo.InvariantCulture);
    }

    private string DateToString(DateTime date)
    {
        // The invariant culture's format, so a change of the device culture reads it the same.
        return date.ToString("d", CultureInfo.InvariantCulture) + " " + date.ToString("T", CultureInfo.InvariantCulture);
    }
}
