using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The run, moves, coins and the tutorial through the Game scene, driven with the host's commands: the tutorial's first sequence
// lays an empty chunk, then coins (lane 0 from z 35), a fence (z 75), a bar to slide under (z 105) and
// barrels (vase in the left lane at z 132, barrel in lane 0 at z 140), 30 units each.
[Collection("Engine")]
public class MovementTests : TestGame
{
    // A tap starts the run after the look behind; speed rises, and the HUD shows the score growing with the distance.
    [Fact]
    public void TapStartsTheRunAndTheScoreGrowsWithTheDistance()
    {
        Start();
        List<string> events = new List<string>();
        Hero.EventLookBehind += () => events.Add("lookBehind");
        Hero.EventRunStart += () => events.Add("runStart");
        Do("tap");
        Assert.Equal(new[] { "lookBehind" }, events);
        Do("wait 1.2");
        Assert.Equal(new[] { "lookBehind", "runStart" }, events);

        float speed = Hero.Speed;
        Do("wait 3");
        Assert.True(Hero.Speed > speed);
        Assert.True(Hero.transform.position.z > 20f);
        string digits = "";
        for (int i = 5; i >= 0; i--)
        {
            digits += Text("Hud/Distance/Digit" + i);
        }
        // The HUD shows the score of the frame before.
        Assert.InRange(int.Parse(digits), (int)Hero.Score - 1, (int)Hero.Score);
        Assert.True(Hero.Score > 20f);
    }

    // Swipes and the W/A/S/D keys change lane, jump the fence and slide under the bar; the jump counts for its mission.
    [Fact]
    public void SwipesAndKeysChangeLaneJumpAndSlide()
    {
        Start();
        List<string> events = new List<string>();
        Hero.EventJump += (special, extra) => events.Add("jump");
        Hero.EventSlideStart += (time, grounded) => events.Add("slide");
        // A hit in the tutorial brings the play-again chunk.
        Hero.EventPlayAgainChunkStart += () => events.Add("playAgain");
        Do("tap", "wait 1.2");

        Do("swipe left", "wait 0.5");
        Assert.Equal(-2f, Hero.transform.position.x);
        Do("key D", "wait 0.5");
        Assert.Equal(0f, Hero.transform.position.x);
        Do("key A", "wait 0.5", "swipe right", "wait 0.5");
        Assert.Equal(0f, Hero.transform.position.x);

        // Over the fence, under the bar.
        Until(() => Hero.transform.position.z > 71f);
        Do("key W");
        Until(() => Hero.transform.position.z > 99f);
        Do("swipe down");
        Until(() => Hero.transform.position.z > 110f);
        Assert.Equal(new[] { "jump", "slide" }, events);
        Assert.Equal(1, ((MissionPerformMovements)Profile.CurrentMissionSet.Missions[1]).PerformedAmount);
    }

    // The coins run through count for the run and the player's coins, doubled with Double Coins.
    [Fact]
    public void CoinsRunThroughAreCollectedAndDoubledWithDoubleCoins()
    {
        Start();
        Profile.DoubleCoins = true;
        int coins = 0;
        Hero.EventCollectCoin += amount => coins += amount;
        int startCoins = Profile.SoftCurrency;
        Do("tap");
        Until(() => Hero.transform.position.z > 52f);
        Assert.Equal(16, coins);
        Assert.Equal(startCoins + 16, Profile.SoftCurrency);
        Assert.Equal("16", Text("Hud/coinsLabel"));
    }

    // The tutorial's barrel costs no life: the play-again chunk and its try-again message come.
    [Fact]
    public void TutorialBarrelBringsThePlayAgainChunkAndItsMessage()
    {
        Start();
        bool playAgain = false;
        Hero.EventPlayAgainChunkStart += () => playAgain = true;
        Do("tap");
        Until(() => playAgain);
        Assert.Equal(2, Hero.Lifes);
        Assert.True(Active("TryAgain"));
    }

    // Side and front hits, with a vase beside the hero's way and a wall in his lane made in the run's first (empty) chunk.
    [Fact]
    public void SideHitBouncesBackToTheLaneAndAFrontHitEndsTheRun()
    {
        StartApp();
        Obstacle("Vase", new Vector3(-2f, 0f, 20f), new Vector3(0.8f, 1.2f, 1f));
        Obstacle("Wall", new Vector3(0f, 0f, 40f), new Vector3(1f, 2f, 1f));
        List<string> events = new List<string>();
        Hero.EventBackTolane += (direction, lifes) => events.Add("backTolane" + direction + lifes);
        Hero.EventFrontCollision += (lifes, obstacle, part) => events.Add("front" + lifes + obstacle.name + part);
        Do("tap");

        Until(() => Hero.transform.position.z > 18.3f);
        Do("key A", "wait 0.5");
        Assert.Equal(new[] { "backTolaneLeft1" }, events);
        Assert.Equal(1, Hero.Lifes);
        Assert.Equal(0f, Hero.transform.position.x);

        Until(() => events.Count == 2);
        Assert.Equal("front0WallBody", events[1]);
        Assert.Equal(0, Hero.Lifes);
    }

    private static void Obstacle(string name, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        Collider collider = go.AddComponent<Collider>();
        collider.center = new Vector3(0f, size.y * 0.5f, 0f);
        collider.size = size;
    }
}
