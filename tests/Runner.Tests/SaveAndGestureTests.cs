using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SaveAndGestureTests : IDisposable
{
    private readonly string _dir;

    public SaveAndGestureTests()
    {
        _dir = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dir);
        Engine.Reset(_dir);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(_dir, true);
    }

    private static MissionSet NewMissionSet()
    {
        MissionCollectCoinsData coins = ScriptableObject.CreateInstance<MissionCollectCoinsData>();
        SceneBuilder.Set(coins, "_total", 50);
        MissionGetScoreData score = ScriptableObject.CreateInstance<MissionGetScoreData>();
        SceneBuilder.Set(score, "_total", 1000f);
        MissionSetData data = new MissionSetData();
        SceneBuilder.Set(data, "_missionsData", new List<MissionData> { coins, score });
        return new MissionSet(data);
    }

    [Fact]
    public void MissionSetAndPendingItemSurviveSaveText()
    {
        MissionSet missions = NewMissionSet();
        ((MissionCollectCoins)missions.Missions[0]).CollectedAmount = 17;
        ((MissionGetScore)missions.Missions[1]).ScoreAmount = 420.75f;
        DateTime readyTime = new DateTime(2030, 5, 6, 7, 8, 0);
        PendingItem item = new PendingItem(readyTime, "commonEgg", "Rare");

        SaveDocument document = new SaveDocument();
        SaveObject missionsSave = new SaveObject();
        missions.Save(missionsSave, document);
        document.Root["Missions"] = missionsSave;
        SaveObject itemSave = new SaveObject();
        item.Save(itemSave, document);
        document.Root["Item"] = itemSave;
        string text = document.ToText();

        SaveDocument loaded = SaveDocument.FromText(text);
        MissionSet loadedMissions = NewMissionSet();
        loadedMissions.Load(loaded.Root["Missions"] as SaveObject, loaded);
        PendingItem loadedItem = new PendingItem();
        loadedItem.Load(loaded.Root["Item"] as SaveObject, loaded);

        Assert.Equal(17, ((MissionCollectCoins)loadedMissions.Missions[0]).CollectedAmount);
        Assert.Equal(420f, ((MissionGetScore)loadedMissions.Missions[1]).ScoreAmount);
        Assert.Equal(readyTime, loadedItem.ReadyTime);
        Assert.Equal("commonEgg", loadedItem.Item);
        Assert.Equal("Rare", loadedItem.Data);
        Assert.Null(loaded.Root["Missing"]);
    }

    [Fact]
    public void SwipesKeysAndTapsReachInputController()
    {
        GameObject go = new GameObject("Input");
        InputController input = go.AddComponent<InputController>();
        go.AddComponent<GestureController>();
        List<RunnerEnums.Direction> directions = new List<RunnerEnums.Direction>();
        int taps = 0;
        input.EventHandleGesture += data => directions.Add(data.direction);
        input.EventHandleTap += position => taps++;
        Engine.Step();

        Swipe(new Vector2(100f, 300f), new Vector2(400f, 310f));
        Swipe(new Vector2(100f, 300f), new Vector2(90f, 20f));
        Engine.Key(KeyCode.W);
        Engine.Step();
        Engine.Step();
        Swipe(new Vector2(200f, 200f), new Vector2(200f, 200f));

        Assert.Equal(new[] { RunnerEnums.Direction.Right, RunnerEnums.Direction.Down, RunnerEnums.Direction.Up }, directions);
        Assert.Equal(1, taps);
    }

    private static void Swipe(Vector2 from, Vector2 to)
    {
        Engine.Touch(TouchPhase.Began, from);
        Engine.Step();
        Engine.Touch(TouchPhase.Moved, new Vector2((from.x + to.x) / 2f, (from.y + to.y) / 2f));
        Engine.Step();
        Engine.Touch(TouchPhase.Ended, to);
        Engine.Step();
    }
}
