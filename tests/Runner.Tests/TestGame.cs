using System;
using System.IO;
using UnityEngine;
using Xunit;

// The setup the tests share: a data folder of the test's own, the program started on it and driven
// with the host's commands.
public abstract class TestGame : IDisposable
{
    protected readonly string _dir = Path.Combine(Path.GetTempPath(), "runner-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string _filesUrl = Environment.GetEnvironmentVariable("RUNNER_FILES_URL");

    protected TestGame()
    {
        Directory.CreateDirectory(_dir);
    }

    public virtual void Dispose()
    {
        Environment.SetEnvironmentVariable("RUNNER_FILES_URL", _filesUrl);
        Engine.Reset();
        Directory.Delete(_dir, true);
    }

    protected static PlayerProfile Profile
    {
        get { return RunnerApp.Instance.PlayerProfile; }
    }

    protected static MovementController Hero
    {
        get { return RunnerController.Instance.MovementController; }
    }

    // A start of the program on the data folder; prefs set before the start go in first.
    protected void Start(Action prefs = null, float seconds = 2f)
    {
        Engine.Reset(_dir);
        if (prefs != null)
        {
            prefs();
            PlayerPrefs.Save();
        }
        Engine.LoadScene("Main");
        Engine.Run(seconds);
    }

    // The server config (with the build gate the game reads first) served from the data folder.
    protected void Config(string settings)
    {
        string folder = Path.Combine(_dir, "files");
        Directory.CreateDirectory(Path.Combine(folder, "ninjakidrun"));
        File.WriteAllText(Path.Combine(folder, "ninjakidrun", "config_android.json"), "{\"rateItMessageMaxBuild\": \"0\", " + settings + "}");
        Environment.SetEnvironmentVariable("RUNNER_FILES_URL", folder);
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.Equal("", HostCommands.Execute(command));
        }
    }

    protected static void Until(Func<bool> condition)
    {
        for (int i = 0; i < 3000 && !condition(); i++)
        {
            Engine.Step();
        }
        Assert.True(condition());
    }
}
