using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Shows and hides the banner, choosing the AdMob unit id from player prefs each time the banner is
/// shown.
/// </summary>
public class AdController : MonoBehaviour
{

    private static readonly string AdMobAppIdDefault    = "YOUR_ADMOB_AD_UNIT_ID";

    /// <summary>
    /// Public save keys let other code write these prefs. This class reads only the app id key and
    /// the banner count key.
    /// </summary>
    public static readonly string IAdTimeOutSecondsSaveKey  = "IAdTimeOutSecondsSaveKey";
    public static readonly string AdMobAppIdSaveKey         = "AdMobAppIdSaveKey";
    public static readonly string AdMobBannerCountSaveKey   = "AdMobBannerCountSaveKey";

    private bool _toShow        = false;
    private string AdMobAppId   = AdMobAppIdDefault;

    public void ShowBanner()
    {
        SetAdMobId();
        ShowIAdBanner();
        ShowAdMobBanner();
    }

    public void HideBanner()
    {
        HideIAdBanner();
        HideAdMobBanner();
    }

    /// <summary>
    /// Must run before ShowAdMobBanner, because the banner view is created with whatever AdMobAppId
    /// holds at that moment.
    /// </summary>
    private void SetAdMobId()
    {
        // get the stored id
        string storedId = PlayerPrefs.GetString(AdMobAppIdSaveKey, string.Empty);

        // A missing or empty pref falls back to the default id. Otherwise the stored value is used
        // reversed, so the pref never holds the id in reading order.
        if (string.IsNullOrEmpty(storedId))
        {
            AdMobAppId = AdMobAppIdDefault;
        }
        else
        {
            AdMobAppId = Reverse(storedId);
        }
    }

    /// <summary>
    /// Reverses the string character by character. For example, "abc" becomes "cba".
    /// </summary>
    private string Reverse(string input)
    {
        char[] charArray = input.ToCharArray();
        Array.Reverse(charArray);
        return new string(charArray);
    }

    /// <summary>
    /// Hiding on destroy removes the AdMob banner view along with this object.
    /// </summary>
    private void OnDestroy()
    {
        HideBanner();
    }

    /// <summary>
    /// Shows the iAD banner.
    /// </summary>
    private void ShowIAdBanner()
    {
    }

    /// <summary>
    /// Callback when iAD banner completes
    /// </summary>
    private void IadResult(bool success)
    {
        // success = the ad loaded and displayed; 
        // !success = no ad was loaded and hide the banner

        if (success)
        {
            // Only one banner is kept on screen. A successful iAd result removes the AdMob banner.
            HideAdMobBanner();
        }
        else
        {
            HideIAdBanner();
        }
    }

    /// <summary>
    /// Hides the iAD banner.
    /// </summary>
    private void HideIAdBanner()
    {
    }

    /// <summary>
    /// Shows the AdMob banner.
    /// </summary>
    private void ShowAdMobBanner()
    {
        // The pref, which defaults to 1, is passed as the last CreateBannerView argument.
        int bannerCount = PlayerPrefs.GetInt(AdMobBannerCountSaveKey, 1);

        // Create a Banner View
        AdMobPlugin.CreateBannerView(AdMobAppId, AdMobPlugin.AdSize.Banner, false, bannerCount);

        // Create Banner Targeting
        string targeting = "{\"color_bg\":\"AAAAFF\", \"color_bg_top\":\"FFFFFF\"}";

        // The request is flagged as debug unless the app instance exists, build info is present
        // and the build is retail. A missing instance or missing build info both count as debug.
        bool isDebugBuild = !((Singleton<RunnerApp>.Instance != null) && AppBase<RunnerApp>.HasBuildInfo && AppBase<RunnerApp>.IsRetailBuild);

        // Request Banner Ad
        AdMobPlugin.RequestBannerAd(isDebugBuild, targeting);
    }

    /// <summary>
    /// Hides the AdMob banner.
    /// </summary>
    private void HideAdMobBanner()
    {
        // Hides the view first and then removes it, so a later ShowAdMobBanner creates a new view.
        AdMobPlugin.HideBannerView();
        AdMobPlugin.RemoveBannerView();
    }

    private IEnumerator ShowIAdBannerCoroutine(Action<bool> calback)
    {
        yield return null;
    }
}
