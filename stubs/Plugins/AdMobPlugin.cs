// Stands in for the AdMob banner plugin: records requests in AdLog and shows no banner.
public static class AdMobPlugin
{
    public enum AdSize
    {
        Banner,
    }

    public static void CreateBannerView(string publisherId, AdSize adSize, bool positionAtTop, int bannerCount)
    {
        AdLog.Add("AdMobPlugin.CreateBannerView " + publisherId + " " + adSize + " top=" + positionAtTop + " count=" + bannerCount);
    }

    public static void RequestBannerAd(bool isTesting, string extras)
    {
        AdLog.Add("AdMobPlugin.RequestBannerAd testing=" + isTesting + " " + extras);
    }

    public static void HideBannerView()
    {
        AdLog.Add("AdMobPlugin.HideBannerView");
    }

    public static void RemoveBannerView()
    {
        AdLog.Add("AdMobPlugin.RemoveBannerView");
    }
}
