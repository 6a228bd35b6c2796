using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Jobs 2-5 and 21 through the Game scene: the tutorial's first sequence lays an empty chunk, then
// coins (lane 0 from z 35), a fence (z 75), a bar to slide under (z 105) and barrels (vase in the
// left lane at z 132, barrel in lane 0 at z 140), 30 units each.
[Collection("Engine")]
public class MovementTests : IDisposable
{
    private readonly string _dir;

    public MovementTests()
    {
        _dir = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dir);
        Engine.Reset(_dir);
        Engine.LoadScene("Main");
        Engine.Run(3f);
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(_dir, true);
    }

    private static MovementController Hero
    {
        get { return RunnerController.Instance.MovementController; }
    }

    [Fact]
    public void TutorialRunMovesScoresCollectsCoinsDodgesAndPlaysAgain()
    {
        List<string> events = new List<string>();
        MovementController hero = Hero;
        hero.EventLookBehind += () => events.Add("lookBehind");
        hero.EventRunStart += () => events.Add("runStart");
        hero.EventStrafeStart += (direction, grounded) => events.Add("strafe" + direction);
        hero.EventJump += (special, extra) => events.Add("jump");
        hero.EventLand += () => events.Add("land");
        hero.EventSlideStart += (time, grounded) => events.Add("slide");
        hero.EventPlayAgainChunkStart += () => events.Add("playAgain");
        hero.EventFrontCollision += (lifes, obstacle, part) => events.Add("front");
        int coins = 0;
        hero.EventCollectCoin += amount => coins += amount;
        int startCoins = RunnerApp.Instance.PlayerProfile.SoftCurrency;

        Swipe(Vector2.zero);
        Assert.Equal(new[] { "lookBehind" }, events);
        Engine.Run(1.2f);
        Assert.Equal(new[] { "lookBehind", "runStart" }, events);

        // Coins in the middle lane.
        RunUntil(() => hero.transform.position.z > 52f);
        Assert.True(hero.Score > 40f);
        Assert.True(coins >= 8);
        Assert.Equal(startCoins + coins, RunnerApp.Instance.PlayerProfile.SoftCurrency);

        Swipe(new Vector2(-300f, 0f));
        Engine.Run(0.5f);
        Assert.Equal(-2f, hero.transform.position.x);
        Swipe(new Vector2(300f, 0f));
        Engine.Run(0.5f);
        Assert.Equal(0f, hero.transform.position.x);
        Assert.Contains("strafeLeft", events);
        Assert.Contains("strafeRight", events);

        // Over the fence, under the bar.
        RunUntil(() => hero.transform.position.z > 68.5f);
        Swipe(new Vector2(0f, 300f));
        RunUntil(() => hero.transform.position.z > 80f);
        Assert.Contains("jump", events);
        Assert.Contains("land", events);
        RunUntil(() => hero.transform.position.z > 99f);
        Swipe(new Vector2(0f, -300f));
        RunUntil(() => hero.transform.position.z > 110f);
        Assert.Contains("slide", events);
        Assert.DoesNotContain("front", events);
        Assert.Equal(2, hero.Lifes);

        // The barrel of a tutorial chunk is not paid for: the play-again chunk and its message come.
        RunUntil(() => events.Contains("playAgain"));
        Assert.DoesNotContain("front", events);
        Assert.Equal(2, hero.Lifes);
        Assert.True(FindObject("TryAgain").activeSelf);
    }

    [Fact]
    public void FrontObstacleTakesTheLastLifeAndEndsTheRun()
    {
        RunnerApp.Instance.PlayerProfile.TutorialDone = true;
        Engine.LoadScene("Game");
        Engine.Run(2f);
        MovementController hero = Hero;
        int lifesChanged = -1;
        int collisionLifes = -1;
        GameObject obstacle = null;
        hero.EventLifeChanged += lifes => lifesChanged = lifes;
        hero.EventFrontCollision += (lifes, other, part) =>
        {
            collisionLifes = lifes;
            obstacle = other;
        };

        Swipe(Vector2.zero);
        RunUntil(() => obstacle != null);
        Assert.Equal(0, collisionLifes);
        Assert.Equal(0, lifesChanged);
        Assert.Equal(0, hero.Lifes);
        Assert.True(hero.Score > 0f);

        float z = hero.transform.position.z;
        Engine.Run(1f);
        Assert.Equal(z, hero.transform.position.z);

        // Revive brings the hero back on an empty chunk with full lives.
        hero.Revive();
        Assert.Equal(hero.MaxLifes, lifesChanged);
        Assert.True(hero.transform.position.z > z);
        Engine.Run(0.5f);
        Assert.True(hero.transform.position.z > z + 3f);
    }

    // A hero and two obstacles made in code: a vase beside its way, a wall in its lane.
    [Fact]
    public void SideHitBouncesBackToTheLaneAndAFrontHitEndsTheRun()
    {
        Engine.Reset(_dir);
        GameObject heroObject = new GameObject("Hero");
        Collider collider = heroObject.AddComponent<Collider>();
        collider.isTrigger = true;
        collider.center = new Vector3(0f, 1f, 0f);
        collider.size = new Vector3(0.8f, 2f, 0.8f);
        heroObject.AddComponent<Rigidbody>().isKinematic = true;
        MovementController hero = heroObject.AddComponent<MovementController>();
        SceneBuilder.Set(hero, "_lookBehindTime", 0f);
        Obstacle("Vase", new Vector3(-2f, 0f, 20f), new Vector3(0.8f, 1.2f, 1f));
        Obstacle("Wall", new Vector3(0f, 0f, 40f), new Vector3(1f, 2f, 1f));
        List<string> events = new List<string>();
        hero.EventBackTolane += (direction, lifes) => events.Add("backTolane" + direction + lifes);
        hero.EventFrontCollision += (lifes, obstacle, part) => events.Add("front" + lifes + obstacle.name + part);
        Engine.Step();
        hero.StartMovement();

        RunUntil(() => hero.transform.position.z > 18.3f);
        Engine.Key(KeyCode.LeftArrow);
        Engine.Run(0.5f);
        Assert.Equal(new[] { "backTolaneLeft1" }, events);
        Assert.Equal(1, hero.Lifes);
        Assert.Equal(0f, hero.transform.position.x);

        RunUntil(() => events.Count == 2);
        Assert.Equal("front0WallBody", events[1]);
        Assert.Equal(0, hero.Lifes);
    }

    private static void Obstacle(string name, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        Collider collider = go.AddComponent<Collider>();
        collider.center = new Vector3(0f, size.y * 0.5f, 0f);
        collider.size = size;
    }

    private static void RunUntil(Func<bool> condition)
    {
        for (int i = 0; i < 3000 && !condition(); i++)
        {
            Engine.Step();
        }
        Assert.True(condition());
    }

    // A swipe by the given screen offset (zero: a tap) from the middle of the screen.
    private static void Swipe(Vector2 offset)
    {
        Vector2 from = new Vector2(400f, 400f);
        Engine.Touch(TouchPhase.Began, from);
        Engine.Step();
        Engine.Touch(TouchPhase.Moved, from + offset * 0.5f);
        Engine.Step();
        Engine.Touch(TouchPhase.Ended, from + offset);
        Engine.Step();
    }

    private static GameObject FindObject(string name)
    {
        foreach (GameObject go in Engine.AllObjects)
        {
            if (go.name == name)
            {
                return go;
            }
        }
        return null;
    }
}
