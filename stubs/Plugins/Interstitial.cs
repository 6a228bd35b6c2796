// Stands in for the interstitial ad mediation plugin: records requests in AdLog and shows nothing. A location
// asked with CacheInterstitial has an ad cached until ShowInterstitial uses it up.
using System.Collections.Generic;

public static class Interstitial
{
    private static readonly HashSet<string> _cached = new HashSet<string>();

    public static void SetPriority(string[] networks)
    {
        AdLog.Add("Interstitial.SetPriority " + string.Join(",", networks));
    }

    public static void CacheInterstitial(string location)
    {
        AdLog.Add("Interstitial.CacheInterstitial " + location);
        _cached.Add(location);
    }

    public static bool HasCachedInterstitial(string location)
    {
        AdLog.Add("Interstitial.HasCachedInterstitial " + location);
        return _cached.Contains(location);
    }

    public static void ShowInterstitial(string location)
    {
        AdLog.Add("Interstitial.ShowInterstitial " + location);
        _cached.Remove(location);
    }

    public static void OnBackPressed()
    {
        AdLog.Add("Interstitial.OnBackPressed");
    }

    // A new start of the program (Engine.Reset) has nothing cached.
    internal static void Reset()
    {
        _cached.Clear();
    }
}
