using System;
using System.Collections.Generic;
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

    // Starts the program past the tutorial and waits on the home screen.
    protected void StartApp(float wait = 2f, Action prefs = null)
    {
        Start(prefs, 0f);
        Profile.TutorialDone = true;
        Engine.Run(wait);
    }

    // Runs without input until the hero crashes, declines the revive and taps on to the end screen.
    protected static void PlayToEnd()
    {
        Until(() => Active("Revive") || Active("ReviveTimed"));
        Do("click ReviveUIController.OnReviveContinueButton", "wait 0.5");
        if (Active("NewHighScore"))
        {
            Do("click HighScoreUIController.ScreenTap");
        }
        Until(() => Active("End"));
        Do("wait 1");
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

    // The active objects at the path under the UI root, as the host's screen names them; rows of a list share one.
    protected static List<GameObject> FindAll(string path)
    {
        List<GameObject> found = new List<GameObject>();
        foreach (GameObject go in Engine.AllObjects)
        {
            string name = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                name = t.name + "/" + name;
            }
            if (go.activeInHierarchy && name == "UI/" + path)
            {
                found.Add(go);
            }
        }
        return found;
    }

    protected static GameObject Find(string path)
    {
        List<GameObject> found = FindAll(path);
        return found.Count > 0 ? found[0] : null;
    }

    protected static bool Active(string path)
    {
        return Find(path) != null;
    }

    protected static string Text(string path)
    {
        GameObject go = Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    // The texts of the rows' labels at the path.
    protected static List<string> Texts(string path)
    {
        List<string> texts = new List<string>();
        foreach (GameObject go in FindAll(path))
        {
            texts.Add(go.GetComponent<UILabel>().text);
        }
        return texts;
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
