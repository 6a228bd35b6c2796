using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// Start, end of run, power-ups, pause, settings, mystery boxes, daily events, server config, offers and ads through the Game scene, driven with the host's commands.
[Collection("Engine")]
public class GameJobsTests : TestGame
{
    /// <summary>
    /// Engine log lines seen during this test; the analytics and warning checks search it.
    /// </summary>
    private readonly List<string> _log = new List<string>();

    /// <summary>
    /// xUnit makes a new instance for each test, so each test's log begins empty.
    /// </summary>
    public GameJobsTests()
    {
        Engine.Logged += _log.Add;
    }

    /// <summary>
    /// Unsubscribes before the base teardown, so a finished test's list stops receiving lines from
    /// the tests after it.
    /// </summary>
    public override void Dispose()
    {
        Engine.Logged -= _log.Add;
        base.Dispose();
    }

    [Fact]
    public void MainCountsTheSessionAndHomeShowsTheHighScoreAndTapsStartOnlyAfterOneAndAHalfSeconds()
    {
        // A first start: session 1 and not a restart.
        StartApp();
        Assert.Equal(1, RunnerApp.Instance.GetSessionCount());
        Assert.False(RunnerApp.Instance.IsRestart());
        // The saved best score is what the next start's home screen must show.
        Profile.Score = 321;
        RunnerApp.Instance.SaveGame();

        // A tap in the first second and a half on home is ignored, so Start stays up; the second
        // tap, later, starts the run.
        StartApp(1f);
        Assert.Equal(2, RunnerApp.Instance.GetSessionCount());
        Do("tap", "wait 1");
        Assert.False(Active("Hud"));
        Assert.True(Active("Start"));
        Assert.Equal("321", Text("Start/HighScore/Score"));
        Do("tap", "wait 1.2");
        Assert.True(Active("Hud"));
        Assert.False(Active("Start"));
    }

    [Fact]
    public void CrashOpensReviveThenTheNewHighScoreAndEndScreensAndSavesTheBestScore()
    {
        StartApp();
        Profile.Score = 30;
        // One stored life makes the first crash's revive usable.
        Profile.ExtralLifes = 1;
        int coins = Profile.SoftCurrency;
        Do("tap");
        Until(() => Active("Revive") || Active("ReviveTimed"));
        // The crashed hero stands still; the revive brings him back past the obstacle with full lives.
        float z = Hero.transform.position.z;
        Do("wait 0.5");
        Assert.Equal(0, Hero.Lifes);
        Assert.Equal(z, Hero.transform.position.z);
        // The revive spends the stored life: 1 becomes 0.
        Do("click ReviveUIController.OnReviveButton", "wait 1");
        Assert.Equal(0, Profile.ExtralLifes);
        Assert.Equal(Hero.MaxLifes, Hero.Lifes);
        Assert.True(Hero.transform.position.z > z + 3f);
        Assert.True(Active("Hud"));

        // The second crash has no stored life left; continuing ends the run, and since 30 was set
        // as the best, any run gives the new-high-score screen.
        Until(() => Active("Revive") || Active("ReviveTimed"));
        Do("click ReviveUIController.OnReviveContinueButton", "wait 0.5");
        Assert.Equal("New high score!", Text("NewHighScore/Title"));
        Do("click HighScoreUIController.ScreenTap", "wait 1");
        int score = int.Parse(Text("End/distanceLabel"));
        Assert.True(score > 30);
        // The coins label is the run's gain: the count now less the count before the tap.
        Assert.Equal((Profile.SoftCurrency - coins).ToString(), Text("End/coinsLabel"));
        Assert.Equal(Profile.SoftCurrency.ToString(), Text("End/softCurrencyLabel"));
        Assert.NotNull(Find("End/Missions/listAnchor/MissionListItem(Clone)/descriptionLabel"));

        // A new start reads the saved profile, so the end screen's score must have been stored.
        StartApp();
        Assert.Equal(score, Profile.Score);
    }

    [Fact]
    public void HudButtonsOfferOwnedPowerUpsAndSpendTheStock()
    {
        StartApp();
        // With only these two in stock, button one offers the head start with "x2", button two is
        // hidden and the fixed button offers the invincibility.
        Profile.SetPowerUpQuantity(GameContent.HeadStart, 2);
        Profile.SetPowerUpQuantity(GameContent.Invencible, 2);
        bool flying = false;
        Hero.EventFlyStart += () => flying = true;
        Do("tap", "wait 1.2");
        Assert.Equal("x2", Text("Hud/PowerUpButtonOne/countLabel"));
        Assert.False(Active("Hud/PowerUpButtonTwo"));
        Assert.True(Active("Hud/PowerUpButtonFixed"));

        // One press spends one of the two and hides button one for this run, though one is left.
        Do("click RunnerController.PowerUpButtonOnePressed");
        Assert.True(flying);
        Assert.Equal("Head start!", Text("Hud/infoTextLabel"));
        Assert.Equal(1, Profile.GetPowerUpQuantity(GameContent.HeadStart));
        Assert.False(Active("Hud/PowerUpButtonOne"));
        // The fixed button stays for the stock left, its icon the size it was.
        Vector3 iconScale = Find("Hud/PowerUpButtonFixed/iconAnchor").transform.localScale;
        Do("click RunnerController.PowerUpButtonFixedPressed");
        Assert.True(Hero.Invencible);
        Assert.Equal(1, Profile.GetPowerUpQuantity(GameContent.Invencible));
        Assert.Equal(iconScale, Find("Hud/PowerUpButtonFixed/iconAnchor").transform.localScale);
    }

    [Fact]
    public void PickUpOfTheLevelRunsWithItsTimerBoxOnTheHud()
    {
        StartApp();
        PowerUpController powerUps = Hero.GetComponent<PowerUpController>();
        TimeBasedPowerUp picked = null, ended = null;
        powerUps.EventTimeBasedPowerUpUsed += p => picked = p;
        powerUps.EventTimeBasedPowerUpEnded += p => ended = p;
        Do("tap");
        // Kept invincible, as by the power-up, until the pick-up's time is over.
        Until(() =>
        {
            Hero.Invencible = true;
            return picked != null;
        });
        // The pick-up sits under a level chunk, so it came with the level and not from the HUD.
        Assert.NotNull(picked.transform.parent.GetComponent<LevelChunk>());
        const string box = "Hud/powerUpIconTransform/powerUpTimerBox(Clone)";
        Assert.Equal(picked.name, Find(box + "/iconAnchor/Icon(Clone)").GetComponent<UISprite>().spriteName);
        Hero.Invencible = true;
        // Half the pick-up's active time; the 0.4 to 0.6 range leaves room for the length of a
        // frame.
        Engine.Run(picked.GetActiveTime(Profile) * 0.5f);
        Assert.InRange(Find(box).GetComponent<PowerUpTimerBox>().GetProgress(), 0.4f, 0.6f);
        Until(() =>
        {
            Hero.Invencible = true;
            return ended != null;
        });
        // The same pick-up ends, and its timer box is taken off the HUD.
        Assert.Same(picked, ended);
        Assert.False(Active(box));
    }

    [Fact]
    public void PauseStopsTheRunResumeCountsDownAndHomeAndRestartReload()
    {
        StartApp();
        // Two seconds of running, then the pause panel after its half-second opening.
        Do("tap", "wait 2", "click RunnerController.PauseGame", "wait 0.5");
        Assert.Equal("Paused", Text("Pause/Title"));
        float z = Hero.transform.position.z;
        // The hero does not move during two seconds of pause.
        Do("wait 2");
        Assert.Equal(z, Hero.transform.position.z);

        // Resuming counts down from "3"; two seconds later it reads "1", the hero still at the
        // paused spot, and a second after that he runs again.
        Do("click RunnerController.TogglePause", "wait 0.5");
        Assert.Equal("3", Text("Hud/countdownLabel"));
        Do("wait 2");
        Assert.Equal("1", Text("Hud/countdownLabel"));
        Assert.Equal(z, Hero.transform.position.z);
        Do("wait 1");
        Assert.True(Hero.transform.position.z > z);

        // Kept to show that Restart loads the scene again with a new controller.
        RunnerController game = RunnerController.Instance;
        Do("click RunnerController.PauseGame", "wait 0.5", "click RunnerController.Restart", "wait 1.2");
        Assert.NotSame(game, RunnerController.Instance);
        Assert.True(Active("Hud"));
        Assert.True(Hero.transform.position.z > 0f);

        // Home loads the start screen with the hero back at z 0.
        Do("click RunnerController.PauseGame", "wait 0.5", "click RunnerController.Home", "wait 2");
        Assert.True(Active("Start"));
        Assert.Equal(0f, Hero.transform.position.z);
    }

    [Fact]
    public void MusicAndSoundTogglesPersist()
    {
        StartApp();
        // Unchecking music turns the background music off at once.
        Do("click RunnerController.ShowSettings", "click UICheckbox.OnClick Music");
        Assert.False(SoundManager.Instance.EnableBGM);
        Do("click RunnerController.HideSettings");

        // After a restart the music stays off, the checkbox shows it and the sound is still on.
        StartApp();
        Assert.False(SoundManager.Instance.EnableBGM);
        Assert.True(SoundManager.Instance.EnableSFX);
        Do("click RunnerController.ShowSettings");
        Assert.False(Find("Settings/musicCheckBox").GetComponent<UICheckbox>().isChecked);
        Do("click UICheckbox.OnClick Sound");
        Assert.False(SoundManager.Instance.EnableSFX);
        // The default of 1 passed here means the 0 can only come from the stored key.
        Assert.Equal(0, PlayerPrefs.GetInt("SfxEnabledSaveKey", 1));
    }

    [Fact]
    public void MysteryBoxesCollectedInTheRunOpenAfterItAndGiveTheirPrizes()
    {
        // With the config's chance 0 no box shows in a minute's run.
        Config("\"mysteryBoxChance\": 0");
        StartApp();
        Do("tap");
        // Sixty one-second steps, invincible in each so the run lasts the whole minute.
        for (int i = 0; i < 60; i++)
        {
            Hero.Invencible = true;
            Do("wait 1");
        }
        Assert.Equal(0, Hero.CollectedMisteryBoxes);

        // With chance 1 the box places show boxes at the box timer's chance.
        Config("\"mysteryBoxChance\": 1");
        StartApp();
        Do("tap");
        // Kept invincible, as by the power-up, until a box of the level is collected.
        Until(() =>
        {
            Hero.Invencible = Hero.CollectedMisteryBoxes == 0;
            return !Hero.Invencible;
        });
        // Once a box is taken the hero is vulnerable and crashes; continuing past the revive leads
        // to the box screen.
        Until(() => Active("Revive") || Active("ReviveTimed"));
        Do("click ReviveUIController.OnReviveContinueButton");
        Until(() => Active("MisteryBox"));
        Assert.Equal("Tap to open", Text("MisteryBox/tapToOpenLabel"));
        // The saved profile before opening, to show that the prize is written.
        string saved = File.ReadAllText(Path.Combine(_dir, "profile.json"));

        Do("click MisteryBoxUIController.MisteryBoxTap", "wait 2");
        Assert.Equal("Tap to continue", Text("MisteryBox/tapToOpenLabel"));
        // The prize is any one of the five.
        Assert.Contains(Text("MisteryBox/itemNameLabel"), new[] { "250 coins", "1000 coins", "Head start", "1 revive", "Score multiplier" });
        Assert.NotEqual(saved, File.ReadAllText(Path.Combine(_dir, "profile.json")));
        Do("click MisteryBoxUIController.MisteryBoxTap", "wait 1");
        Assert.False(Active("MisteryBox"));
        Assert.True(Active("End"));
    }

    [Fact]
    public void TheLastLetterOfTheWordInTheLevelGivesThePrize()
    {
        // The event's weekday is today's UTC day, so it is the one in force.
        Config("\"dailyEvents\": {\"Enabled\": true, \"Events\": [{\"weekDay\": " + (int)DateTime.UtcNow.DayOfWeek +
            ", \"type\": \"CollectWord\", \"title\": \"Collect the word\", \"description\": \"Collect NINJA!\", \"param\": \"NINJA\"}]}");
        // A second session after three runs.
        StartApp(2f, () =>
        {
            PlayerPrefs.SetInt("SessionCountSaveKey", 1);
            PlayerPrefs.SetInt("RunsCountSaveKey", 3);
        });
        // The second session after three runs shows today's event.
        Assert.Equal("Collect NINJA!", Text("DailyEvents/collectLettersGroup/descriptionLetters"));
        Do("click DailyEventsUIController.HideOrGoToStore", "tap");
        // Two letters were taken in earlier runs; kept invincible until the level's letter chunks, new and reused, give the rest.
        DailyEventsManager.Instance.CollectedLetters = 2;
        Until(() =>
        {
            Hero.Invencible = DailyEventsManager.Instance.CollectedLetters < 5;
            return !Hero.Invencible;
        });
        // The fifth letter completes the word on the HUD and gives the prize.
        Assert.Equal("NINJA", Text("Hud/CollectWordAlert/wordLabel"));
        Assert.True(DailyEventsManager.Instance.IsLettersPrizeGiven());

        Until(() => Active("Revive") || Active("ReviveTimed"));
        Do("click ReviveUIController.OnReviveContinueButton");
        // The word's prize opens as a mystery box after the run.
        Until(() => Active("MisteryBox"));
        Assert.Equal("Tap to open", Text("MisteryBox/tapToOpenLabel"));
    }

    [Fact]
    public void ServerConfigIsFetchedAtStartAndOnResumeAndKeptWhenTheFetchFails()
    {
        // A newer build with a rate title only in "en", and a chance written with a dot on a device that writes decimals with a comma.
        Config("\"socialLoginPrize\": 500, \"rateItTitle\": {\"en\": \"Rate us\"}, \"adsPerSession\": 3, \"abTestGroupChance\": \"0.000001\"");
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Started under a culture that writes decimals with a comma; the finally puts the culture
        // back even when the start fails, so the tests after it are not affected.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            StartApp();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Equal("Log in and get 500 coins!", Text("Start/LoginPrize/Prize"));
        Assert.Equal("Rate us", PlayerPrefs.GetString("rateAppServerTitle"));
        Assert.Equal(3, PlayerPrefs.GetInt("AdsPerSessionSaveKey"));
        // Group "b" shows the chance written with a dot was read under the comma culture.
        Assert.Equal("b", PlayerPrefs.GetString("AbTestGroupSaveKey"));

        // With the variable cleared the start logs that it could not load the config, and the
        // values from the earlier fetch stay.
        Environment.SetEnvironmentVariable("RUNNER_FILES_URL", null);
        StartApp();
        Assert.Contains(_log, line => line.StartsWith("Warning: Could not load https://files.example/ninjakidrun/config_android.json"));
        Assert.Equal("Log in and get 500 coins!", Text("Start/LoginPrize/Prize"));
        Assert.Equal(3, PlayerPrefs.GetInt("AdsPerSessionSaveKey"));

        // A pause and resume fetch again; Step runs a frame so the answer is applied.
        Config("\"socialLoginPrize\": 700");
        Engine.ApplicationPause(true);
        Engine.ApplicationPause(false);
        Engine.Step();
        Assert.Equal(700, PlayerPrefs.GetInt("SocialLoginPrizeSaveKey"));
        // This config has no adsPerSession, and the stored value becomes 1.
        Assert.Equal(1, PlayerPrefs.GetInt("AdsPerSessionSaveKey"));
    }

    [Fact]
    public void HomeOfferSpecialPackExitPopupReviewAndOffersEveryFewRuns()
    {
        // The special pack window as the config and the first app pause leave it: open since an hour ago.
        DateTime opened = DateTime.Now.AddHours(-1);
        StartApp(2f, () =>
        {
            PlayerPrefs.SetInt("SpecialPackEnabledSaveKey", 1);
            PlayerPrefs.SetInt("SpecialPackStartAfterSaveKey", 0);
            // The time is written in the current culture's short date and long time.
            PlayerPrefs.SetString("SpecialPackInitialTimeSaveKey", opened.ToShortDateString() + " " + opened.ToLongTimeString());
        });
        Assert.Equal("Double all the coins you collect!", Text("Offer/description"));
        // The pack's window shows one day left.
        Assert.Equal("1 day", Text("Start/specialPackGroup/specialPackTimeLabel"));
        Do("click OfferItemUIController.Close", "click RunnerController.ShowSpecialPackOffer");
        Assert.Equal("Special pack: coins, revives and a head start!", Text("SpecialOffer/description"));
        // The pack's notification is scheduled on a pause, also after the device's culture has changed.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Engine.ApplicationPause(true);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        Assert.Contains(GameNotificationServices.Scheduled, n => n.alertBody == "The special pack is on sale now.");
        Engine.ApplicationPause(false);
        // Escape brings the exit popup; the test goes on in the game after its left button.
        Do("click OfferItemUIController.Close", "key Escape");
        Assert.Equal("Exit", Text("Popup/titleLabel"));
        Do("click PopupController.OnLeftButtonClick");

        // Run 3 asks for a review, run 4 (the offer put off by it) brings an offer.
        for (int run = 1; run <= 4; run++)
        {
            // With no pet, the result's continue goes to the pets screen, whose run button starts the next run.
            Do(run == 1 ? new[] { "tap" } : new[] { "click RunnerController.ShowStoreResultContinue", "wait 0.5", "click PetUIController.Run" });
            PlayToEnd();
            // Only a home start computes the window; a restarted run skips it.
            Assert.Equal(run == 1, Active("End/specialPackGroup"));
            // Text gives null where no such label is shown, so only run 3 has the review popup and
            // only run 4 the offer.
            Assert.Equal(run == 3 ? "Rate the game" : null, Text("Popup/titleLabel"));
            Assert.Equal(run == 4 ? "5 revives for 2000 coins!" : null, Text("Offer/description"));
            // "wait 0" keeps the command list the same length on the runs with no popup to close.
            Do(run == 3 ? "click PopupController.OnLeftButtonClick" : "wait 0");
        }
        // The offer sells for coins, and the coins spent count for the missions.
        Profile.SoftCurrency = 2000;
        int spent = 0;
        MissionsController.Instance.SpentCoins += coins => spent += coins;
        // Buying the offer takes all 2000 coins, and the mission event sees the 2000.
        Do("click OfferItemUIController.ItemClick", "wait 0.2");
        Assert.Equal(0, Profile.SoftCurrency);
        Assert.Equal(2000, spent);
        Assert.False(Active("Offer"));
        // A new start does not bring the bought offer back.
        StartApp();
        Assert.False(Active("Offer"));
    }

    [Fact]
    public void AdsFollowTheRulesAnalyticsAreLoggedAndNotificationsFollowTheAppPause()
    {
        // The config's ad rules; no rate prompt or offer takes an end screen's place.
        AdLog.Requests.Clear();
        // A negative minimum interval lets no time gap block an ad.
        Config("\"adsPerSession\": 1, \"adsMinimumInterval\": -100, \"disableAdsFirstRun\": false");
        StartApp(2f, () =>
        {
            // These keys keep the rate prompt and the next offer from taking an end screen.
            PlayerPrefs.SetInt("RateMeSaveKey", 1);
            PlayerPrefs.SetInt("NextOffer", 100);
        });
        Do("tap");
        PlayToEnd();
        // No interstitial in the first session; the banner on the end screen.
        Assert.DoesNotContain("Interstitial.HasCachedInterstitial home", AdLog.Requests);
        Assert.Contains(AdLog.Requests, r => r.StartsWith("AdMobPlugin.CreateBannerView"));
        Assert.Contains("Analytics: RunStart tryAgain=False", _log);
        Assert.Contains(_log, line => line.StartsWith("Analytics: GameResults lifes=0"));

        Engine.ApplicationPause(true);
        Assert.Equal(7, GameNotificationServices.Scheduled.Count);
        Engine.ApplicationPause(false);
        Assert.Empty(GameNotificationServices.Scheduled);

        // In the second session home checks for a cached interstitial.
        StartApp();
        Assert.Contains("Interstitial.HasCachedInterstitial home", AdLog.Requests);
        // The next session's first end shows an interstitial, the second none: one ad a session.
        Do("tap");
        PlayToEnd();
        Do("click RunnerController.ShowStoreResultContinue", "wait 0.5", "click PetUIController.Run");
        PlayToEnd();
        // Over two ends in this session exactly one interstitial is shown.
        Assert.Single(AdLog.Requests, r => r == "Interstitial.ShowInterstitial endgameEnterForeground");

        // After a purchase neither interstitials nor banners are asked for.
        RunnerApp.Instance.IAPItemPurchased();
        AdLog.Requests.Clear();
        StartApp();
        Do("tap");
        PlayToEnd();
        Assert.DoesNotContain(AdLog.Requests, r => r.StartsWith("Interstitial.HasCached") || r.StartsWith("AdMobPlugin.CreateBannerView"));
    }
}
