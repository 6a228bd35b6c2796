// Stands in for the interstitial ad mediation plugin: records requests in AdLog, shows nothing, never has an ad cached.
public static class Interstitial
{
    public static void SetPriority(string[] networks)
    {
        AdLog.Add("Interstitial.SetPriority " + string.Join(",", networks));
    }

    public static void CacheInterstitial(string location)
    {
        AdLog.Add("Interstitial.CacheInterstitial " + location);
    }

    public static bool HasCachedInterstitial(string location)
    {
        AdLog.Add("Interstitial.HasCachedInterstitial " + location);
        return false;
    }

    public static void ShowInterstitial(string location)
    {
        AdLog.Add("Interstitial.ShowInterstitial " + location);
    }

    public static void OnBackPressed()
    {
        AdLog.Add("Interstitial.OnBackPressed");
    }
}
