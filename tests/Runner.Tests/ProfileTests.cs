using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class ProfileTests : IDisposable
{
    private readonly string _dir;

    public ProfileTests()
    {
        _dir = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(_dir, true);
    }

    private void StartApp()
    {
        Engine.Reset(_dir);
        Engine.LoadScene("Main");
        Engine.Run(0.5f);
    }

    // Job 1: Main loads the profile, counts the session and goes on to the Game scene.
    [Fact]
    public void MainCountsSessionsAndLoadsGame()
    {
        StartApp();
        Assert.NotNull(RunnerApp.Instance.PlayerProfile);
        Assert.Equal(1, RunnerApp.Instance.GetSessionCount());
        Assert.False(RunnerApp.Instance.IsRestart());
        Assert.NotNull(RunnerController.Instance);

        StartApp();
        Assert.Equal(2, RunnerApp.Instance.GetSessionCount());
    }

    // Job 22: what the profile holds survives a restart of the program.
    [Fact]
    public void ProfileSurvivesRestart()
    {
        StartApp();
        PlayerProfile profile = RunnerApp.Instance.PlayerProfile;
        profile.SoftCurrency += 120;
        profile.Score = 345;
        profile.DoubleCoins = true;
        profile.PetSlots += 2;
        profile.PendingItems.Add(new PendingItem(DateTime.Now.AddHours(1), "commomEgg", "Rare"));
        RunnerApp.Instance.SaveGame();

        StartApp();
        profile = RunnerApp.Instance.PlayerProfile;
        Assert.Equal(120, profile.SoftCurrency);
        Assert.Equal(345, profile.Score);
        Assert.True(profile.DoubleCoins);
        Assert.Equal(6, profile.PetSlots);
        Assert.Single(profile.PendingItems);
        Assert.Equal("Rare", profile.PendingItems[0].Data);
        Assert.False(profile.PendingItems[0].IsReady());
    }

    // Coins bought with and added raise EventSoftCurrencyChanged(total, added); the run reports spending to missions.
    [Fact]
    public void SoftCurrencyChangeReachesStoreAndRun()
    {
        StartApp();
        PlayerProfile profile = RunnerApp.Instance.PlayerProfile;
        List<int[]> changes = new List<int[]>();
        profile.EventSoftCurrencyChanged += (total, added) => changes.Add(new[] { total, added });
        int spent = 0;
        MissionsController.Instance.SpentCoins += coins => spent += coins;

        profile.SoftCurrency += 100;
        StoreItemDoubleCoins item = ScriptableObject.CreateInstance<StoreItemDoubleCoins>();
        SceneBuilder.Set(item, "_softCurrencyCost", 30);
        StoreItemData.IapId iapId = new StoreItemData.IapId();
        FieldInfo platformIds = typeof(StoreItemData.IapId).GetField("_platformIds", BindingFlags.Instance | BindingFlags.NonPublic);
        platformIds.SetValue(iapId, Activator.CreateInstance(platformIds.FieldType));
        SceneBuilder.Set(item, "_iapId", iapId);
        StoreManager.BuyResult result = StoreManager.BuyResult.Unknown;
        Assert.True(StoreManager.Instance.Buy(item, (r, i) => result = r));
        Engine.Step();

        Assert.Equal(StoreManager.BuyResult.Succeeded, result);
        Assert.True(profile.DoubleCoins);
        Assert.Equal(70, profile.SoftCurrency);
        Assert.Equal(new[] { 100, 100 }, changes[0]);
        Assert.Equal(new[] { 70, -30 }, changes[1]);
        Assert.Equal(30, spent);
    }
}
