// Stands in for the analytics service: each event and its parameters go to the log as "Analytics: <event> k=v, ...".
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Logger
{
    public static void LogEvent(string eventName)
    {
        LogEvent(eventName, null);
    }

    public static void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        string text = "Analytics: " + eventName;
        if (parameters != null && parameters.Count > 0)
        {
            text += " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
        }
        Debug.Log(text);
    }
}
