using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sends game, store, social and reward events through Logger. Most events start from
/// BaseDictionary and add their own parameters.
/// </summary>
public class NinjaAnalyticsManager : AbstractAnalyticsManager<NinjaAnalyticsManager>
{
    // Save tag to be used by Unity player prefs to store the total evolves
    public readonly string SaveTagTotalEvolve = "AnalyticsTotalEvolve";

    /// <summary>
    /// Gets the total evolve.
    /// </summary>
    /// <value>The total evolve.</value>
    public int TotalEvolve
    {
        // Reads 0 when no evolve has been saved yet.
        get
        {
            return PlayerPrefs.GetInt(SaveTagTotalEvolve, 0);
        }
        // Saves at once, so the count survives the app being killed before the next save.
        set
        {
            PlayerPrefs.SetInt(SaveTagTotalEvolve, value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Abstract method request API key and App version.
    /// </summary>
    /// <returns>The API key.</returns>
    protected override string RequestApiKey()
    {
        // The first assignment is always overwritten. Only the second value is returned.
        string key = "XXXXXXXXXXXXXXXXXXXX";

        // Flurry API
        key = "YOUR_FLURRY_API_KEY";

        return key;
    }

    /// <summary>
    /// Abstract method that return the base dictionary (reused for flurry and GameAnalytics).
    /// </summary>
    /// <returns>The base dictionary.</returns>
    protected override Dictionary<string, object> CreateBaseDictionary()
    {
        return new Dictionary<string, object>();
    }

    /// <summary>
    /// Abstract method that return the app version.
    /// </summary>
    /// <returns>The app version.</returns>
    protected override string RequestAppVersion()
    {
        // Reports "0" as the version when no build info exists.
        return (AppBase<RunnerApp>.HasBuildInfo ? AppBase<RunnerApp>.BuildNumber : "0");
    }

    /// <summary>
    /// Track game start.
    /// </summary>
    /// <param name="restart">If set to <c>true</c> restart.</param>
    public void RunStart(bool restart)
    {
        Dictionary<string, object> sendParams = BaseDictionary;
        sendParams.Add("tryAgain", restart);
        Logger.LogEvent("RunStart", sendParams);
    }

    /// <summary>
    /// Track game results.
    /// </summary>
    /// <param name="lifes">Lifes.</param>
    /// <param name="coins">Coins.</param>
    /// <param name="points">Points.</param>
    /// <param name="chunkName">Chunk name.</param>
    /// <param name="maxPetTier">Maximum pet tier.</param>
    public void GameResults(int lifes, int coins, int points, string chunkName, string petName, int totalPetTypes, PetData.PetTier maxPetTier)
    {
        // This overload also records the pet. Tier and pet type count are prefixed with the pet
        // name. For example, petName "Cat" with 7 types gives "Cat_07".
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("lifes", lifes);
        dict.Add("coins", Range(coins, 100));
        dict.Add("points", Range(points, 100));
        // Unity names scene instances with a "(Clone)" suffix. Stripping it groups events by the
        // prefab chunk name.
        dict.Add("chunkName", chunkName.Replace("(Clone)", string.Empty));
        dict.Add("pet_maxTier", string.Format("{0}_{1}", petName, maxPetTier));
        dict.Add("pet_totalPetTypes", string.Format("{0}_{1:00}", petName, totalPetTypes));

        // Results are logged as a tutorial event while the tutorial is not done. If no app
        // instance exists, they count as normal results.
        if ((Singleton<RunnerApp>.Instance != null) && !Singleton<RunnerApp>.Instance.PlayerProfile.TutorialDone)
        {
            Logger.LogEvent("GameResultsTutorial", dict);
        }
        else
        {
            Logger.LogEvent("GameResults", dict);
        }

        // Higher tiers also fire every lower milestone. For example, 12000 points logs the 10000,
        // 3000 and 1000 milestones. Each milestone goes through LogSingleTimeEvent.
        if (points >= 10000)
        {
            TenThousandPointsReached();
            ThreeThousandPointsReached();
            OneThousandPointsReached();
        }
        else if (points >= 3000)
        {
            ThreeThousandPointsReached();
            OneThousandPointsReached();
        }
        else if (points >= 1000)
        {
            OneThousandPointsReached();
        }
    }

    /// <summary>
    /// Same as the overload above, without the pet fields.
    /// </summary>
    public void GameResults(int lifes, int coins, int points, string chunkName)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("lifes", lifes);
        dict.Add("coins", Range(coins, 100));
        dict.Add("points", Range(points, 100));
        dict.Add("chunkName", chunkName.Replace("(Clone)", string.Empty));
        
        if ((Singleton<RunnerApp>.Instance != null) && !Singleton<RunnerApp>.Instance.PlayerProfile.TutorialDone)
        {
            Logger.LogEvent("GameResultsTutorial", dict);
        }
        else
        {
            Logger.LogEvent("GameResults", dict);
        }
        
        if (points >= 10000)
        {
            TenThousandPointsReached();
            ThreeThousandPointsReached();
            OneThousandPointsReached();
        }
        else if (points >= 3000)
        {
            ThreeThousandPointsReached();
            OneThousandPointsReached();
        }
        else if (points >= 1000)
        {
            OneThousandPointsReached();
        }
    }

    /// <summary>
    /// Track tutorial retry.
    /// </summary>
    /// <param name="points">Points.</param>
    /// <param name="chunkName">Chunk name.</param>
    public void TutorialRetry(int points, string chunkName)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("points", Range(points, 100));
        dict.Add("chunkName", chunkName.Replace("(Clone)", string.Empty));

        Logger.LogEvent("TutorialRetry", dict);
    }

    /// <summary>
    /// Track score conflict popup.
    /// </summary>
    public void ShowScoreConflictPopup()
    {
        Logger.LogEvent("ShowScoreConflictPopup");
    }

    /// <summary>
    /// Track review popup.
    /// </summary>
    public void ShowReviewPopup()
    {
        Logger.LogEvent("ShowReviewPopup");
    }

    /// <summary>
    /// Track reviw back to app.
    /// </summary>
    public void BackToAppAfterReview()
    {
        Dictionary<string, object> dict = BaseDictionary;
        // "000" is reported when no rate-it config id has been stored.
        dict.Add("ConfigId", PlayerPrefs.GetString(RunnerController.RateItConfigIdSaveKey, "000"));

        Logger.LogEvent("BackToAppAfterReview", dict);
    }

    /// <summary>
    /// Track like applciation.
    /// </summary>
    public void LikeAppSelected()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("ConfigId", PlayerPrefs.GetString(RunnerController.RateItConfigIdSaveKey, "000"));

        Logger.LogEvent("LikePopupOptionSelectedYes", dict);
    }

    /// <summary>
    /// Track dont like app.
    /// </summary>
    public void DontLikeAppSelected()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("ConfigId", PlayerPrefs.GetString(RunnerController.RateItConfigIdSaveKey, "000"));

        Logger.LogEvent("LikePopupOptionSelectedNo", dict);
    }

    /// <summary>
    /// Track review app.
    /// </summary>
    public void ReviewAppSelected()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("ConfigId", PlayerPrefs.GetString(RunnerController.RateItConfigIdSaveKey, "000"));

        Logger.LogEvent("ReviewPopupOptionSelectedYes", dict);
    }

    /// <summary>
    /// Track review later option.
    /// </summary>
    public void ReviewLaterSelected()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("ConfigId", PlayerPrefs.GetString(RunnerController.RateItConfigIdSaveKey, "000"));

        Logger.LogEvent("ReviewPopupOptionSelectedLater", dict);
    }

    /// <summary>
    /// Track cancel review popup.
    /// </summary>
    public void CancelReviewSelected()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("ConfigId", PlayerPrefs.GetString(RunnerController.RateItConfigIdSaveKey, "000"));

        Logger.LogEvent("ReviewPopupOptionSelectedCancel", dict);
    }

    /// <summary>
    /// Track tutorial completed.
    /// </summary>
    public void TutorialCompleted()
    {
        Logger.LogEvent("TutorialCompleted");
    }

    /// <summary>
    /// Track other game mode selected.
    /// </summary>
    public void OtherGameModeSelected(bool installed)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Installed", installed ? "Yes" : "No");

        Logger.LogEvent("OtherGameModeSelected", dict);
    }

    /// <summary>
    /// Track pressed yes on offered pack.
    /// </summary>
    public void PressedYesOfferedPack(StoreItemSoftCurrency pack)
    {
        // Only the pack amount is logged, not its name.
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("pack", pack.Amount);

        Logger.LogEvent("PressedYesOfferedPack", dict);
    }

    /// <summary>
    /// Track bonus round.
    /// </summary>
    public void ShowBonusRound()
    {
        Logger.LogEvent("ShowBonusRound");
    }

    /// <summary>
    /// Track go back to bonus.
    /// </summary>
    public void PressedBackToBonusRound()
    {
        Logger.LogEvent("PressedBackToBonusRound");
    }

    /// <summary>
    /// Track leave bonus.
    /// </summary>
    public void PressedLeaveBonusRound()
    {
        Logger.LogEvent("PressedLeaveBonusRound");
    }

    /// <summary>
    /// Track mission set completed.
    /// </summary>
    public void MissionSetCompleted(MissionSet missionSet)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Mission", missionSet.Data.MultiplierReward);

        Logger.LogEvent("MissionSetCompleted", dict);
    }

    /// <summary>
    /// Track get free real coins by inviting friends.
    /// </summary>
    public void UserSocialTryInviteFriends(string location)
    {
        Dictionary<string, object> dict = BaseDictionary;
        // The network is always reported as "Facebook" for these social events.
        dict.Add("Network", "Facebook");
        dict.Add("Location", location);

        Logger.LogEvent("UserSocialTryInviteFriends", dict);
    }

    /// <summary>
    /// Track friends invited.
    /// </summary>
    public void UserSocialFriendsInvited(int invited, string location)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Network", "Facebook");
        dict.Add("Location", location);
        dict.Add("Invited", invited);

        Logger.LogEvent("UserSocialFriendsInvited", dict);
    }

    /// <summary>
    /// Track cancel invite friends.
    /// </summary>
    public void UserSocialFriendsInviteCanceled(string location)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Network", "Facebook");
        dict.Add("Location", location);

        Logger.LogEvent("UserSocialFriendsInviteCanceled", dict);
    }

    /// <summary>
    /// Track logout social.
    /// </summary>
    public void UserSocialLogout()
    {
        Logger.LogEvent("UserSocialLogout");
    }

    /// <summary>
    /// Track social authenticate.
    /// </summary>
    public void UserSocialTryAuthenticate(string location)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Network", "Facebook");
        dict.Add("Location", location);

        Logger.LogEvent("UserSocialTryAuthenticate", dict);
    }

    /// <summary>
    /// Track social authenticated.
    /// </summary>
    public void UserSocialAuthenticated(bool sucess, string location)
    {
        // Both branches send the same parameters. Only the event name differs.
        if (sucess)
        {
            Dictionary<string, object> dict = BaseDictionary;
            dict.Add("Network", "Facebook");
            dict.Add("Location", location);

            Logger.LogEvent("UserSocialAuthenticatedSuccess", dict);
        }
        else
        {
            Dictionary<string, object> dict = BaseDictionary;
            dict.Add("Network", "Facebook");
            dict.Add("Location", location);

            Logger.LogEvent("UserSocialAuthenticatedFail", dict);
        }
    }

    /// <summary>
    /// Track user revive.
    /// </summary>
    public void ReviveUsed()
    {
        // From here on, store, revive and reward events are dropped when DetectJailBroken returns
        // a value above 0.
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        Logger.LogEvent("ReviveUsed");
    }

    /// <summary>
    /// Track user cancel purchase.
    /// </summary>
    public void PurchaseCancel()
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        Logger.LogEvent("GenericPurchaseCancel");
    }

    /// <summary>
    /// Track user complete a purchase.
    /// </summary>
    public void ItemPurchased(StoreItemData itemData)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Create nameValue for the item
        string nameValue = itemData.name;

        // Set purchase type
        string purchaseType = itemData.IsIap == true ? "_IAP_" : "_SOFT_";

        // The event name carries the purchase type: "_IAP_" when IsIap is true, otherwise
        // "_SOFT_".
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Name", nameValue);

        // Send event to server
        Logger.LogEvent("GenericItemPurchased" + purchaseType, dict);
    }

    /// <summary>
    /// Track user fail to purchase.
    /// </summary>
    public void PurchasedFail(StoreManager.BuyResult result, string error)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Set error results
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Result", result.ToString());
        dict.Add("Error", error);
        dict.Add("Connection", Application.internetReachability.ToString());

        // Send to server
        Logger.LogEvent("GenericPurchasedFail", dict);
    }

    /// <summary>
    /// Track user cancel a purchase.
    /// </summary>
    public void PurchaseCancel(string location, StoreItemData itemData)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Create nameValue for the item
        string nameValue = itemData.name;

        // Set purchase type
        string purchaseType = itemData.IsIap == true ? "_IAP_" : "_SOFT_";

        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Name", nameValue);

        // Send event to server
        Logger.LogEvent("PurchaseCancel" + purchaseType + location, dict);

    }

    /// <summary>
    /// Track user try to purchase an item.
    /// </summary>
    public void TryPurchaseItem(string location, StoreItemData itemData)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Create name Value for the item
        string nameValue = itemData.name;

        // Set purchase type
        string purchaseType = itemData.IsIap == true ? "_IAP_" : "_SOFT_";

        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Name", nameValue);

        // Send event to server
        Logger.LogEvent("TryPurchaseItem" + purchaseType + location, dict);
    }

    /// <summary>
    /// Track user complete a purchase.
    /// </summary>
    public void ItemPurchased(string location, StoreItemData itemData)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Create nameValue for the item
        string nameValue = itemData.name;

        // Set purchase type
        string purchaseType = itemData.IsIap == true ? "_IAP_" : "_SOFT_";

        // Track purchase
        Dictionary<string, object> dict = BaseDictionary;
        // Logs the location-specific event. For IAP items it also sends a valued purchase, and
        // then it also logs the generic event below.
        dict.Add("Name", nameValue);

        // Send event to server
        Logger.LogEvent("ItemPurchased" + purchaseType + location, dict);

        // log game analytics
        if (itemData.IsIap)
        {
            // obtain product information from my billing product handler
            var info = Singleton<StoreManager>.Instance.GetProductInfo(itemData);

            // if product information is not null
            if (info != null)
            {
                // calculate temporal variables for parsing
                float amount = 0f;

                // remove all currency symbols from the price; the last dot or comma followed by one
                // or two digits is the decimal mark, the others group the thousands
                string price = System.Text.RegularExpressions.Regex.Replace(info.Price, @"[^0-9.,]", "");
                price = System.Text.RegularExpressions.Regex.Replace(price, @"[.,](?=\d{1,2}$)", "|").Replace(".", "").Replace(",", "").Replace("|", ".");

                // convert price to float
                if (float.TryParse(price, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out amount))
                {
                    // send event to server
                    CommonAppEvents.PurchaseItemWithValue(nameValue, amount, info.CurrencyCode);
                }
            }
        }

        // This call repeats the jailbreak check and sends "GenericItemPurchased" plus the purchase
        // type.
        ItemPurchased(itemData);
    }

    /// <summary>
    /// Track user fail to complete a purchase.
    /// </summary>
    public void PurchasedFail(string location, StoreItemData itemData, StoreManager.BuyResult result, string error)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Create nameValue for the item
        string nameValue = itemData.name;

        // Set purchase type
        string purchaseType = itemData.IsIap == true ? "_IAP_" : "_SOFT_";

        // Track purchase
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("Name", nameValue);

        // Set error results
        dict.Add("Result", result.ToString());
        dict.Add("Error", error);
        dict.Add("Connection", Application.internetReachability.ToString());

        // Send event to server
        Logger.LogEvent("ItemPurchaseFail" + purchaseType + location, dict);

    }

    /// <summary>
    /// Track show popup offer.
    /// </summary>
    public void ShowPopupOffer(StoreItemData itemData)
    {
        Dictionary<string, object> dict = BaseDictionary;

        string nameValue = itemData.name;
        dict.Add("Name", nameValue);

        Logger.LogEvent("ShowPopupOffer", dict);
    }

    /// <summary>
    /// Track dismiss popup offer.
    /// </summary>
    public void DismissPopupOffer(StoreItemData itemData)
    {
        Dictionary<string, object> dict = BaseDictionary;

        string nameValue = itemData.name;
        dict.Add("Name", nameValue);

        Logger.LogEvent("DismissPopupOffer", dict);
    }

    /// <summary>
    /// Track show popup special pack.
    /// </summary>
    public void ShowPopupSpecialPack(StoreItemData itemData)
    {
        Dictionary<string, object> dict = BaseDictionary;

        string nameValue = itemData.name;
        dict.Add("Name", nameValue);

        Logger.LogEvent("ShowPopupSpecialPack", dict);
    }

    /// <summary>
    /// Track dismiss popup special pack.
    /// </summary>
    public void DismissPopupSpecialPack(StoreItemData itemData)
    {
        Dictionary<string, object> dict = BaseDictionary;

        string nameValue = itemData.name;
        dict.Add("Name", nameValue);

        Logger.LogEvent("DismissPopupSpecialPack", dict);
    }

    /// <summary>
    /// Track one thousand score reached.
    /// </summary>
    private void OneThousandPointsReached()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("points", 1000);

        LogSingleTimeEvent("OneThousandPointsReached", "PointsReached", dict);
        LogSingleTimeEvent("OneThousandPointsReachedEvent", "OneThousandPointsReached", null);
    }

    /// <summary>
    /// Track three thousand score reached.
    /// </summary>
    private void ThreeThousandPointsReached()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("points", 3000);

        LogSingleTimeEvent("ThreeThousandPointsReached", "PointsReached", dict);
        LogSingleTimeEvent("ThreeThousandPointsReachedEvent", "ThreeThousandPointsReached", null);
    }

    /// <summary>
    /// Track ten thousand score reached.
    /// </summary>
    private void TenThousandPointsReached()
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("points", 10000);

        LogSingleTimeEvent("TenThousandPointsReached", "PointsReached", dict);
        LogSingleTimeEvent("TenThousandPointsReachedEvent", "TenThousandPointsReached", null);
    }

    /// <summary>
    /// Track user restore an iap purchase.
    /// </summary>
    public void PurchaseRestored()
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        Dictionary<string, object> dict = BaseDictionary;

        Logger.LogEvent("PurchaseRestored", dict);
    }

    /// <summary>
    /// Track purchase a pet egg.
    /// </summary>
    public void PurchasePetEgg(string petFound)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("petFound", petFound);

        Logger.LogEvent("PurchasePetEgg", dict);
    }

    /// <summary>
    /// Track purchase a rare pet egg.
    /// </summary>
    public void PurchaseRarePetEgg(string petFound)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("petFound", petFound);

        Logger.LogEvent("PurchaseRarePetEgg", dict);
    }

    public void MisteryBoxPrize(string prize)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("prize", prize);

        Logger.LogEvent("MisteryBoxPrize", dict);
    }

    /// <summary>
    /// Track each pet unlocked with run count (user performance) and pet tier.
    /// </summary>
    public void PetUnlocked(int totalPetsUnlocked, int totalRuns)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // Set default variables for tracking
        int days                    = ElapsedTime().Days;
        // Each Add call below must use a key this dictionary does not hold yet.
        Dictionary<string, object> dict = BaseDictionary;

        // Check if is a new pet user
        if (IsNewPetUser)
        {
            // set new features for tracking
            dict.Add("newUser_Runs", totalRuns);
            dict.Add("newUser_Days", days);
        }
        else
        {
            // set old feature for tracking
            dict.Add("oldUser_Runs", totalRuns);
            dict.Add("oldUser_Days", days);
        }

        // can track only once
        string eventToLog = string.Format("PetUnlocked_{0:00}", totalPetsUnlocked);
        // The count is padded to two digits. For example, 3 gives "PetUnlocked_03". It is logged
        // through LogSingleTimeEvent.
        LogSingleTimeEvent(eventToLog, eventToLog, dict);
    }

    /// <summary>
    /// Track evolve a pet.
    /// </summary>
    public void EvolvePet(PetData.PetTier maxPetTier)
    {
        if (JailBrokenDetector.DetectJailBroken() > 0)
        {
            return;
        }

        // The count is stored before the checks below, so every evolve is counted even when
        // nothing is logged.
        int currentEvolve = TotalEvolve;
        currentEvolve++;
        TotalEvolve = currentEvolve;

        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("maxPetTier", maxPetTier);

        // Only evolve counts 1, 5, 10, 20, 30, 50 and 100 are logged. For example, the fifth
        // evolve logs "EvolvePet_05".
        string eventToLog = string.Format("EvolvePet_{0:00}", currentEvolve);
        if (currentEvolve == 1)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
        if (currentEvolve == 5)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
        if (currentEvolve == 10)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
        if (currentEvolve == 20)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
        if (currentEvolve == 30)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
        if (currentEvolve == 50)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
        if (currentEvolve == 100)
        {
            LogSingleTimeEvent(eventToLog, eventToLog, dict);
        }
    }

    /// <summary>
    /// Tracks the watch video success.
    /// </summary>
    public void WatchVideoSuccess()
    {
        // Builds the event name "ad:v:ac:v". The fail variant below builds "ad:v:ac:f".
        string label = "ac";
        string result = "v";

        // SEND EVENT TO SERVER
        Logger.LogEvent(string.Format("ad:v:{0}:{1}", label, result));
    }

    /// <summary>
    /// Tracks the watch video fail.
    /// </summary>
    public void WatchVideoFail()
    {
        string label = "ac";
        string result = "f";

        // SEND EVENT TO SERVER
        Logger.LogEvent(string.Format("ad:v:{0}:{1}", label, result));
    }

    /// <summary>
    /// Track if the user is in the AB test.
    /// </summary>
    public void ABTestGroup(string group)
    {
        // Logged once per group name through LogSingleTimeEvent.
        string eventToLog = "ABTestGroup_" + group;
        LogSingleTimeEvent(eventToLog, eventToLog, null);
    }

    /// <summary>
    /// Track app event when an interstitial is displayed.
    /// </summary>
    public void ShowInterstitial(string network)
    {
        Dictionary<string, object> dict = BaseDictionary;
        dict.Add("network", network);

        Logger.LogEvent("ShowInterstitial", dict);
    }
}
