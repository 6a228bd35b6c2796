// Stands in for the ad networks' side: the ad stand-ins record each request here (tests read Requests) and log it as "Ads: ...".
using System.Collections.Generic;
using UnityEngine;

public static class AdLog
{
    public static readonly List<string> Requests = new List<string>();

    internal static void Add(string request)
    {
        Requests.Add(request);
        Debug.Log("Ads: " + request);
    }
}
