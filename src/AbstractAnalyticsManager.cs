using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Analytics base: starts the session with the key and version the game supplies, hands out a
/// fresh base dictionary per event and remembers in PlayerPrefs which single-time events were
/// logged and when the first launch happened.
/// </summary>
public abstract class AbstractAnalyticsManager<T> : Singleton<T> where T : MonoBehaviour
{
    private static readonly string SaveTagFirstLaunch = "AnalyticsFirstLaunch";
    private static readonly string SaveTagNewPetUser = "AnalyticsNewPetUser";
    private static readonly string SaveTagSingleTimeEvent = "AnalyticsSingleTime_";

    protected abstract string RequestApiKey();

    protected abstract string RequestAppVersion();

    protected abstract Dictionary<string, object> CreateBaseDictionary();

    /// <summary>
    /// A new dictionary on every read, so each event can add its own keys.
    /// </summary>
    protected Dictionary<string, object> BaseDictionary
    {
        get { return CreateBaseDictionary(); }
    }

    /// <summary>
    /// Users whose first launch was recorded by this version, which has pets from the start.
    /// </summary>
    protected bool IsNewPetUser
    {
        get { return PlayerPrefs.GetInt(SaveTagNewPetUser, 0) == 1; }
    }

    protected override void Awake()
    {
        base.Awake();

        if (!PlayerPrefs.HasKey(SaveTagFirstLaunch))
        {
            PlayerPrefs.SetString(SaveTagFirstLaunch, DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture));
            PlayerPrefs.SetInt(SaveTagNewPetUser, 1);
            PlayerPrefs.Save();
        }

        Dictionary<string, object> session = new Dictionary<string, object>();
        session.Add("apiKey", RequestApiKey());
        session.Add("appVersion", RequestAppVersion());
        Logger.LogEvent("StartSession", session);
    }

    /// <summary>
    /// Time since the first launch.
    /// </summary>
    protected TimeSpan ElapsedTime()
    {
        long ticks;
        if (!long.TryParse(PlayerPrefs.GetString(SaveTagFirstLaunch, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks))
        {
            return TimeSpan.Zero;
        }
        return DateTime.UtcNow - new DateTime(ticks, DateTimeKind.Utc);
    }

    /// <summary>
    /// Logs eventName only the first time key is seen on this device.
    /// </summary>
    protected void LogSingleTimeEvent(string key, string eventName, Dictionary<string, object> parameters)
    {
        if (PlayerPrefs.HasKey(SaveTagSingleTimeEvent + key))
        {
            return;
        }

        PlayerPrefs.SetInt(SaveTagSingleTimeEvent + key, 1);
        PlayerPrefs.Save();
        Logger.LogEvent(eventName, parameters);
    }

    /// <summary>
    /// The bucket holding value, e.g. 250 with a step of 100 gives "200-300".
    /// </summary>
    protected string Range(int value, int step)
    {
        int lower = (int)Math.Floor(value / (double)step) * step;
        return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", lower, lower + step);
    }
}
