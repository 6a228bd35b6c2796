using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Store, characters, pets, missions, daily bonus and events, bonus round, social and saving through the menu scenes, driven as the host drives them.
[Collection("Engine")]
public class MenuJobsTests : TestGame
{
    // A pack bought for coins, restore, a coin purchase, the coin pack offered when coins are short, and the billed pack failing.
    [Fact]
    public void StoreSellsForCoinsOffersAPackAndBilledItemsFail()
    {
        // A pack bought in the first seconds of a start gives its three items.
        Start();
        Profile.SoftCurrency = 800;
        Do("click RunnerController.ShowStore", "wait 0.5", "click StoreListItem.ItemClick Starter pack", "wait 0.2");
        Assert.Equal(0, Profile.SoftCurrency);
        Assert.Equal(1, Profile.GetPowerUpQuantity(GameContent.HeadStart));
        Assert.Equal(1, Profile.GetPowerUpQuantity(GameContent.ScoreMultiplier));
        Assert.Equal(1, Profile.ExtralLifes);

        // For 10 s after a restore, a pack gives only what can be equipped.
        Profile.SoftCurrency = 800;
        Do("click StoreUIController.Home", "wait 2", "click RunnerController.ShowSettings", "click RunnerController.RestorePastPurchases", "wait 0.5");
        Assert.Equal("Your purchases were restored.", Text("Popup/textLabel"));
        Do("click PopupController.OnMiddleButtonClick", "click RunnerController.HideSettings", "click RunnerController.ShowStore", "wait 0.5",
            "click StoreListItem.ItemClick Starter pack", "wait 0.2", "click StoreUIController.Home", "wait 2");
        Assert.Equal(0, Profile.SoftCurrency);
        Assert.Equal(1, Profile.GetPowerUpQuantity(GameContent.HeadStart));
        Assert.Equal(1, Profile.ExtralLifes);

        Profile.SoftCurrency = 250;
        // A fully upgraded power-up's row, and the rows after it, are listed.
        Profile.SetPowerUpUpgradeLevel(GameContent.Invencible, PlayerProfile.MaxPowerUpUpgradeLevel);

        Do("click RunnerController.ShowStore", "wait 0.5");
        Assert.Contains("5000 coins", Texts("Store/dragPanel/listAnchor/StoreListItem(Clone)/itemTitle"));
        Do("click StoreListItem.ItemClick Head start", "wait 0.2");
        Assert.Equal(50, Profile.SoftCurrency);
        Assert.Equal(2, Profile.GetPowerUpQuantity(GameContent.HeadStart));

        Do("click StoreListItem.ItemClick Score multiplier", "wait 0.2");
        Assert.Equal("You need 150 more coins. Buy a pack of 5000 coins?", Text("Popup/textLabel"));
        Do("click PopupController.OnRightButtonClick", "wait 1.5");
        Assert.Equal("Purchase failed", Text("Popup/titleLabel"));
        Assert.Equal(50, Profile.SoftCurrency);
        Assert.False(RunnerApp.Instance.UserPurchasedIAP());
    }

    // The host presses only what a finger could: a button the scene wired, on a shown panel.
    [Fact]
    public void ClickPressesOnlyWiredButtonsOnShownPanels()
    {
        Start();
        Do("click RunnerController.ShowStore", "wait 0.5", "click StoreListItem.ItemClick 5000 coins");
        Assert.Equal("no button StoreManager.SimulatePurchase", HostCommands.Execute("click StoreManager.SimulatePurchase"));
        Assert.Equal("no button RunnerApp.IAPItemPurchased", HostCommands.Execute("click RunnerApp.IAPItemPurchased"));
        // Opened from home, the store's run-again group is hidden.
        Assert.Equal("no button StoreUIController.Continue", HostCommands.Execute("click StoreUIController.Continue"));
        Do("wait 3");
        Assert.Equal(0, Profile.SoftCurrency);
        Assert.False(RunnerApp.Instance.UserPurchasedIAP());
    }

    // A bought character is equipped and the next run uses its double jump.
    [Fact]
    public void BoughtAndEquippedCharacterRunsNext()
    {
        Start();
        CharacterData ninja = GameContent.Characters[0], girl = GameContent.Characters[1];
        Profile.SoftCurrency = 2500;
        Do("click RunnerController.ShowStore", "wait 0.5", "click StoreListItem.ItemClick Ninja girl", "wait 0.2");
        Assert.Equal(500, Profile.SoftCurrency);
        Assert.True(Profile.IsCharacterOwned(girl));

        Do("click StoreListItem.ItemEquipClick classic ninja");
        Assert.True(Profile.IsCharacterEquipped(ninja));
        Do("click StoreListItem.ItemEquipClick Ninja girl", "click StoreUIController.Home", "wait 1");
        Assert.True(Profile.IsCharacterEquipped(girl));
        Assert.NotNull(Hero.transform.Find("NinjaGirl"));
        Assert.Equal(2, Hero.MaxJumps);
    }

    // The first egg is ready at once, a bought egg waits with a timer and hatches at once for coins, a slot is added.
    [Fact]
    public void PetEggsHatchIntoPetsAndSlotsAreBought()
    {
        // With no pet, the first run's result goes on to the pets screen.
        StartApp();
        Do("tap");
        PlayToEnd();
        Do("click RunnerController.ShowStoreResultContinue", "wait 0.5");
        Assert.True(Profile.PendingItems[0].IsReady());
        Profile.SoftCurrency = 100500;
        Do("click HatchSlotListItem.ItemClick", "wait 2", "click EggUIController.Equip", "wait 0.5");
        Assert.NotNull(Profile.GetEquippedPet());
        Assert.Empty(Profile.PendingItems);

        Do("click PetUIController.BuyEgg", "wait 0.5", "click PopupController.OnMiddleButtonClick", "wait 0.5");
        Assert.Equal(100000, Profile.SoftCurrency);
        Assert.Single(Profile.PendingItems);
        Assert.Matches(@"^(\d\d:\d\d:\d\d|\d+ days?)$", Text("Pets/allPetsGroup/dragPanel/listAnchor/HatchSlotListItem(Clone)/timeLabel"));

        Do("click HatchSlotListItem.ItemClick", "wait 0.2");
        Assert.StartsWith("Hatch it now for", Text("Popup/textLabel"));
        Do("click PopupController.OnRightButtonClick", "wait 0.5");
        Assert.InRange(Profile.SoftCurrency, 1, 98000);
        Assert.True(Profile.PendingItems[0].IsReady());
        Do("click HatchSlotListItem.ItemClick", "wait 2", "click EggUIController.Collect", "wait 0.5");
        Assert.Empty(Profile.PendingItems);
        Assert.Equal(2, Profile.GetTotalPetsCount());

        int coins = Profile.SoftCurrency;
        Do("click AddSlotListItem.ItemClick", "wait 0.5");
        Assert.Equal(5, Profile.PetSlots);
        Assert.Equal(coins - 1000, Profile.SoftCurrency);

        // A ready egg with every slot taken asks for a slot; too few coins for it bring the pack offer, which stays up.
        Profile.PetSlots = Profile.GetTotalPetsCount();
        Profile.PendingItems.Add(new PendingItem(DateTime.Now, "commomEgg", "Common"));
        Profile.SoftCurrency = 0;
        Do("click PetUIController.Home", "wait 2", "click GameStartUIController.OnMorePets", "wait 0.5",
            "click HatchSlotListItem.ItemClick", "click PopupController.OnRightButtonClick", "wait 0.5");
        Assert.Equal("You need 1000 more coins. Buy a pack of 5000 coins?", Text("Popup/textLabel"));
    }

    // Equip, sell and evolve (fox and cat always fuse into an owl) from the pet info screen.
    [Fact]
    public void PetsAreEquippedSoldAndEvolved()
    {
        StartWithPet(0);
        List<PetData> pets = RunnerApp.Instance.Pets;
        PetData fox = pets[0], cat = pets[1], owl = pets[2], dragon = pets[3];
        Profile.SoftCurrency = 1000;
        Profile.CollectPet(cat, 1);
        Profile.CollectPet(dragon, 1);

        Do("click GameStartUIController.OnMorePets", "wait 0.5", "click PetListItem.ItemClick Dragon", "click PetInfoUIController.Equip", "wait 0.3");
        Assert.Same(dragon, Profile.GetEquippedPet());
        Do("click PetListItem.ItemClick Dragon", "click PetInfoUIController.Sell", "wait 0.3");
        Assert.Equal(0, Profile.PetCount(dragon));
        Assert.Same(fox, Profile.GetEquippedPet());
        Assert.Equal(1100, Profile.SoftCurrency);

        Do("click PetListItem.ItemClick Fox", "click PetInfoUIController.Evolve", "wait 0.3", "click PetListItem.ItemClick Cat",
            "click PetEvolveUIController.Evolve", "wait 3");
        Assert.Equal(600, Profile.SoftCurrency);
        Assert.Equal(1, Profile.PetCount(owl));
        Assert.Equal(0, Profile.PetCount(fox) + Profile.PetCount(cat));
        Assert.Same(owl, Profile.GetEquippedPet());
        Assert.Equal("Evolved!", Text("PetEvolved/Title"));
        Assert.Equal(new[] { "Owl" }, Texts("Pets/allPetsGroup/dragPanel/listAnchor/PetListItem(Clone)/itemTitle"));
    }

    // The equipped cat's free revive is offered in the run and used; the next revive has its price.
    [Fact]
    public void EquippedPetGivesAFreeReviveInTheRun()
    {
        StartWithPet(1);

        Do("tap");
        Until(() => Text("Revive/amountLabel") == "free");
        Do("click ReviveUIController.OnReviveButton", "wait 0.5");
        Assert.True(Hero.Lifes > 0);
        Until(() => Text("Revive/amountLabel") == "1");

        // The phoenix's timer gives an invincibility on button one; using it takes none of the stock.
        StartWithPet(4);
        Do("tap");
        Until(() =>
        {
            Hero.Invencible = true;
            return Active("Hud/PowerUpButtonOne");
        });
        Do("click RunnerController.PowerUpButtonOnePressed");
        Assert.Equal(0, Profile.GetPowerUpQuantity(GameContent.Invencible));
    }

    // Jumps in a run count, the popup shows the progress, and skipping every mission in the store completes the set.
    [Fact]
    public void MissionsCountInARunAndSkippedSetRaisesTheMultiplier()
    {
        Start();
        Do("tap", "wait 2", "swipe up", "wait 1", "swipe up", "wait 1");
        Assert.Equal(2, ((MissionPerformMovements)Profile.CurrentMissionSet.Missions[1]).PerformedAmount);

        Do("click RunnerController.PauseGame", "wait 0.5", "click RunnerController.Home", "wait 2", "click RunnerController.ShowMissionsPopup");
        Assert.Contains("Jump 5 times. 3 left", Texts("Missions/listAnchor/MissionListItem(Clone)/descriptionLabel"));

        Profile.SoftCurrency = 900;
        Do("click RunnerController.HideMissionsPopup", "click RunnerController.ShowStore", "wait 0.5");
        foreach (string mission in new[] { "Collect 30 coins", "Jump 5 times", "Score 1000 points" })
        {
            Do("click StoreListItem.ItemClick " + mission, "wait 0.2");
        }
        Assert.Equal(0, Profile.SoftCurrency);
        Assert.Equal(2, Profile.ScoreMultiplier);
        Assert.Equal(3, Profile.SkippedMissions);
        Assert.Contains("Dodge 10 times", Texts("Store/dragPanel/listAnchor/StoreListItem(Clone)/itemDescription"));
    }

    // With the config's daily bonus on, the next day opens the panel for the day count; a gap resets the streak.
    [Fact]
    public void DailyBonusOpensNextDayGrantsItsPrizeAndResetsAfterAGap()
    {
        Config("\"dailyBonusEnabled\": true");
        Start(() =>
        {
            PlayerPrefs.SetString("LastDateTimeStringSaveKey", DateTime.Now.AddDays(-1).ToShortDateString());
            PlayerPrefs.SetInt("DailyBonusDayCountSaveKey", 1);
        }, 4f);
        Assert.Equal("Day 2", Text("DailyBonus/dayLabel"));
        Assert.Equal("Head start", Text("DailyBonus/prizeLabel"));
        Do("click DailyBonusUIController.OnCollectButton");
        Assert.Equal(1, Profile.GetPowerUpQuantity(GameContent.HeadStart));
        Assert.Equal(2, PlayerPrefs.GetInt("DailyBonusDayCountSaveKey"));

        Start(() => PlayerPrefs.SetString("LastDateTimeStringSaveKey", DateTime.Now.AddDays(-3).ToShortDateString()), 4f);
        Assert.False(Active("DailyBonus"));
        Assert.Equal(0, PlayerPrefs.GetInt("DailyBonusDayCountSaveKey"));
    }

    // Today's character-day event is shown, leads to the store, marks its character and adds its score bonus.
    [Fact]
    public void DailyEventCharacterDayIsShownAndApplied()
    {
        // An entry with no type before it is passed over.
        string day = "{\"weekDay\": " + (int)DateTime.UtcNow.DayOfWeek + ", \"title\": \"Character day\", \"description\": \"Run with her!\", \"param\": \"\"";
        Config("\"dailyEvents\": {\"Enabled\": true, \"Events\": [" + day + "}, " + day + ", \"type\": \"CharacterDay\"}]}");
        Start();
        Profile.TutorialDone = true;
        RunnerApp.Instance.SaveGame();
        Start(() => PlayerPrefs.SetInt("RunsCountSaveKey", 3), 2f);
        Assert.Equal("Character day", Text("DailyEvents/title"));
        Assert.Same(GameContent.Characters[1], DailyEventsManager.Instance.GetSelectedSpecialCharacter());

        Profile.SoftCurrency = 2000;
        Do("click DailyEventsUIController.HideOrGoToStore", "wait 0.5");
        Assert.Contains("Score bonus today!", Texts("Store/dragPanel/listAnchor/VerticalStoreList(Clone)/empty/StoreListItem(Clone)/scoreIncreaseIcon/Text"));
        Do("click StoreListItem.ItemClick Ninja girl", "wait 0.2", "click StoreUIController.Home", "wait 1");
        Assert.Equal(5f, Hero.ScoreMultiplierSum);
    }

    // On a configured run the continue from the result goes to the wheel, which stops on a prize.
    [Fact]
    public void BonusRoundWheelFollowsAConfiguredRun()
    {
        Config("\"bonusRoundEnabled\": true, \"bonusRoundRuns\": \"1\"");
        StartWithPet(0);

        Do("tap");
        PlayToEnd();
        Do("click RunnerController.ShowStoreResultContinue", "wait 0.5");
        Assert.Equal("Bonus round", Text("BonusRound/Title"));
        // Stopped on region 9, past the last prize region, it turns on to the first.
        Do("click WheelSpinController.StartSpin");
        Transform wheel = Find("BonusRound/Wheel").transform;
        Until(() => Mathf.RoundToInt(wheel.rotation.eulerAngles.z / WheelSpinController.AreaAng) == 9);
        Do("click WheelSpinController.StopSpin");
        List<string> won = new List<string>();
        for (int region = 0; region < WheelSpinController.AngDivisions; region += 2)
        {
            won.AddRange(Texts("BonusRound/Wheel/Light" + region + "/Text"));
        }
        Assert.Equal("You won 5% off!", Assert.Single(won));
    }

    // The sign-in stand-in logs in: the prize once, the friends leaderboard by score, the next friend in the HUD.
    [Fact]
    public void SocialLoginGivesThePrizeOnceAndRanksFriends()
    {
        File.WriteAllText(Path.Combine(_dir, "social.json"), "{\"player\": {\"id\": \"me\", \"name\": \"Me\", \"score\": 0}, \"friends\": [" +
            "{\"id\": \"a\", \"name\": \"Ann\", \"score\": 200}, {\"id\": \"b\", \"name\": \"Bob\", \"score\": 1500}, {\"id\": \"c\", \"name\": \"Cid\", \"score\": 500}]}");
        Start();
        Assert.Equal(1000, Profile.SoftCurrency);

        Do("click RunnerController.ShowRanking", "wait 1");
        Assert.Equal(new[] { "Bob", "Cid", "Ann", "Me" }, Texts("Leaderboard/dragPanel/listAnchor/FriendListItem(Clone)/userName"));

        Do("click LeaderboardUIController.Close", "tap", "wait 2");
        Assert.Equal("Ann", Text("Hud/profileImageFrame/userName"));
        // Passing Ann tells the missions her score, and the HUD shows the next friend.
        List<int> beaten = new List<int>();
        MissionsController.Instance.FriendBeaten += beaten.Add;
        Until(() =>
        {
            Hero.Invencible = true;
            return beaten.Count > 0;
        });
        Assert.Equal(200, beaten[0]);
        Do("wait 1");
        Assert.Equal("Cid", Text("Hud/profileImageFrame/userName"));

        Start();
        Assert.Equal(1000, Profile.SoftCurrency);
    }

    // A service score unlike the local best asks which to keep: online sets the local best, this device reports it.
    [Fact]
    public void ScoreConflictPopupKeepsTheChosenScore()
    {
        Start();
        Profile.Score = 300;
        RunnerApp.Instance.SaveGame();
        string social = Path.Combine(_dir, "social.json");
        File.WriteAllText(social, "{\"player\": {\"id\": \"me\", \"name\": \"Me\", \"score\": 800}, \"friends\": []}");
        Start();
        Assert.Equal("Your best score here is 300, online it is 800. Which one do you keep?", Text("Popup/textLabel"));
        Do("click PopupController.OnLeftButtonClick");
        Assert.Equal(800, Profile.Score);
        Assert.Equal("800", Text("Start/HighScore/Score"));

        File.WriteAllText(social, File.ReadAllText(social).Replace("800", "100"));
        Start();
        Assert.Equal("Your best score here is 800, online it is 100. Which one do you keep?", Text("Popup/textLabel"));
        Do("click PopupController.OnRightButtonClick");
        Assert.Contains("\"score\":800", File.ReadAllText(social));
    }

    // Coins, best score, owned items, power-up stock and upgrades, characters, pets and slots, missions and pending eggs survive a restart.
    [Fact]
    public void ProfileSurvivesRestart()
    {
        Start();
        PlayerProfile profile = Profile;
        PetData owl = RunnerApp.Instance.Pets[2];
        profile.SoftCurrency += 120;
        profile.Score = 345;
        profile.DoubleCoins = true;
        profile.PetSlots += 2;
        profile.PendingItems.Add(new PendingItem(DateTime.Now.AddHours(1), "commomEgg", "Rare"));
        profile.SetCharacterOwned(GameContent.Characters[1], true);
        profile.SetCharacterEquipped(GameContent.Characters[1], true);
        profile.CollectPet(owl, 2);
        profile.SetPetEquipped(owl, true);
        profile.SetPowerUpQuantity(GameContent.Invencible, 3);
        profile.SetPowerUpUpgradeLevel(GameContent.HeadStart, 2);
        ((MissionCollectCoins)profile.CurrentMissionSet.Missions[0]).CollectedAmount = 12;
        RunnerApp.Instance.SaveGame();

        Start();
        profile = Profile;
        Assert.Equal(120, profile.SoftCurrency);
        Assert.Equal(345, profile.Score);
        Assert.True(profile.DoubleCoins);
        Assert.Equal(6, profile.PetSlots);
        Assert.Single(profile.PendingItems);
        Assert.Equal("Rare", profile.PendingItems[0].Data);
        Assert.False(profile.PendingItems[0].IsReady());
        Assert.True(profile.IsCharacterEquipped(GameContent.Characters[1]));
        Assert.Equal(2, profile.PetCount(owl));
        Assert.Equal("PetOwl", profile.GetEquippedPet().name);
        Assert.Equal(3, profile.GetPowerUpQuantity(GameContent.Invencible));
        Assert.Equal(2, profile.GetPowerUpUpgradeLevel(GameContent.HeadStart));
        Assert.Equal(12, ((MissionCollectCoins)profile.CurrentMissionSet.Missions[0]).CollectedAmount);
    }

    // A player past the tutorial with the pet of that index equipped, started again.
    private void StartWithPet(int pet)
    {
        Start();
        Profile.TutorialDone = true;
        Profile.CollectPet(RunnerApp.Instance.Pets[pet], 1);
        Profile.SetPetEquipped(RunnerApp.Instance.Pets[pet], true);
        RunnerApp.Instance.SaveGame();
        Start();
    }
}
