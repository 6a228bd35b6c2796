using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 2-4 and 21 through the Game scene: the tutorial's first sequence lays an empty chunk, then
// coins (lane 0 from z 35), a fence (z 75), a bar to slide under (z 105) and barrels (vase in the
// left lane at z 132, barrel in lane 0 at z 140), 30 units each. Then the rules of side hits and
// power-up timers on a hero made in code.
[Collection("Engine")]
public class MovementTests : TestGame
{
    [Fact]
    public void TutorialRunMovesScoresCollectsCoinsDodgesAndPlaysAgain()
    {
        Start();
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
        int startCoins = Profile.SoftCurrency;

        Swipe(Vector2.zero);
        Assert.Equal(new[] { "lookBehind" }, events);
        Engine.Run(1.2f);
        Assert.Equal(new[] { "lookBehind", "runStart" }, events);

        // Coins in the middle lane.
        Until(() => hero.transform.position.z > 52f);
        Assert.True(hero.Score > 40f);
        Assert.True(coins >= 8);
        Assert.Equal(startCoins + coins, Profile.SoftCurrency);

        Swipe(new Vector2(-300f, 0f));
        Engine.Run(0.5f);
        Assert.Equal(-2f, hero.transform.position.x);
        Swipe(new Vector2(300f, 0f));
        Engine.Run(0.5f);
        Assert.Equal(0f, hero.transform.position.x);
        Assert.Contains("strafeLeft", events);
        Assert.Contains("strafeRight", events);

        // Over the fence, under the bar.
        Until(() => hero.transform.position.z > 68.5f);
        Swipe(new Vector2(0f, 300f));
        Until(() => hero.transform.position.z > 80f);
        Assert.Contains("jump", events);
        Assert.Contains("land", events);
        Until(() => hero.transform.position.z > 99f);
        Swipe(new Vector2(0f, -300f));
        Until(() => hero.transform.position.z > 110f);
        Assert.Contains("slide", events);
        Assert.DoesNotContain("front", events);
        Assert.Equal(2, hero.Lifes);

        // The barrel of a tutorial chunk is not paid for: the play-again chunk and its message come.
        Until(() => events.Contains("playAgain"));
        Assert.DoesNotContain("front", events);
        Assert.Equal(2, hero.Lifes);
        Assert.True(FindObject("TryAgain").activeSelf);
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

        Until(() => hero.transform.position.z > 18.3f);
        Engine.Key(KeyCode.LeftArrow);
        Engine.Run(0.5f);
        Assert.Equal(new[] { "backTolaneLeft1" }, events);
        Assert.Equal(1, hero.Lifes);
        Assert.Equal(0f, hero.transform.position.x);

        Until(() => events.Count == 2);
        Assert.Equal("front0WallBody", events[1]);
        Assert.Equal(0, hero.Lifes);
    }

    // Job 6: a time-based power-up starts, reports its time on game time, and ends.
    [Fact]
    public void TimeBasedPowerUpRunsForItsActiveTimeOnGameTime()
    {
        Engine.Reset(_dir);
        GameTime.Resume();
        GameObject hero = SceneBuilder.Create("Hero");
        MovementController movement = hero.AddComponent<MovementController>();
        movement.enabled = false; // only the state the effect sets is read here
        PowerUpController controller = hero.AddComponent<PowerUpController>();

        MultiJumpPowerUp multiJump = SceneBuilder.Create("MultiJumpPowerUp").AddComponent<MultiJumpPowerUp>();
        SceneBuilder.Set(multiJump, "_jumpCount", 3);
        SceneBuilder.Set(multiJump, "_activeTime", 1.0f);

        TimeBasedPowerUp used = null;
        TimeBasedPowerUp ended = null;
        List<float> progress = new List<float>();
        controller.EventTimeBasedPowerUpUsed += p => used = p;
        controller.EventPowerUpTimeChange += (p, t) => progress.Add(t);
        controller.EventTimeBasedPowerUpEnded += p => ended = p;

        Engine.Step(0.1f);
        controller.Use(multiJump);
        Assert.Same(multiJump, used);
        Assert.Equal(3, movement.MaxJumps);

        for (int i = 0; i < 5; i++)
        {
            Engine.Step(0.1f);
        }
        Assert.Null(ended);
        Assert.InRange(progress[progress.Count - 1], 0.45f, 0.55f);

        // Paused game time holds the timer.
        GameTime.Pause();
        float before = progress[progress.Count - 1];
        Engine.Step(0.5f);
        Engine.Step(0.5f);
        GameTime.Resume();
        Assert.Null(ended);
        Assert.Equal(before, progress[progress.Count - 1]);

        for (int i = 0; i < 10 && ended == null; i++)
        {
            Engine.Step(0.1f);
        }
        Assert.Same(multiJump, ended);
        Assert.Equal(1, movement.MaxJumps);
        Assert.Equal(1.0f, progress[progress.Count - 1]);
        for (int i = 1; i < progress.Count; i++)
        {
            Assert.True(progress[i] >= progress[i - 1]);
        }
    }

    private static void Obstacle(string name, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        Collider collider = go.AddComponent<Collider>();
        collider.center = new Vector3(0f, size.y * 0.5f, 0f);
        collider.size = size;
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
