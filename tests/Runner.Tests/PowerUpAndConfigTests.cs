using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class PowerUpAndConfigTests : IDisposable
{
    private readonly string _dir;

    public PowerUpAndConfigTests()
    {
        _dir = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(_dir);
        Engine.Reset(_dir);
        GameTime.Resume();
    }

    public void Dispose()
    {
        Engine.Reset();
        Directory.Delete(_dir, true);
    }

    // Job 6: a time-based power-up starts, reports its time on game time, and ends.
    [Fact]
    public void TimeBasedPowerUpRunsForItsActiveTimeOnGameTime()
    {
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

    // Job 17: the loader fetches the config through WWW and reports it, or the failure.
    [Fact]
    public void ConfigLoaderReportsTheFileTextOrAFailure()
    {
        string path = Path.Combine(_dir, "config_android.json");
        File.WriteAllText(path, "{\"dailyBonusEnabled\":true}");

        ServerFileLoader loader = SceneBuilder.Create("ServerFileLoader").AddComponent<ServerFileLoader>();
        List<bool> successes = new List<bool>();
        List<string> texts = new List<string>();
        List<string> dates = new List<string>();
        loader.EventFileLoaded += (success, text, date) =>
        {
            successes.Add(success);
            texts.Add(text);
            dates.Add(date);
        };

        loader.LoadNetworkFile(new Uri(path).AbsoluteUri);
        StepUntil(() => successes.Count == 1);
        Assert.True(successes[0]);
        Assert.Equal("{\"dailyBonusEnabled\":true}", texts[0]);
        Assert.InRange(DateTime.Parse(dates[0]), DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5));

        loader.LoadNetworkFile(new Uri(Path.Combine(_dir, "missing.json")).AbsoluteUri);
        StepUntil(() => successes.Count == 2);
        Assert.False(successes[1]);
    }

    private static void StepUntil(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
        {
            Engine.Step();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done());
    }
}
