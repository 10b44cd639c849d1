using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// one world per process: tests run one after another; the store's test runs in the process's first world,
// since InAppPurchase registers its store listeners once per process
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("StoreFirst", "Tests")]

public class StoreFirst : ITestCollectionOrderer
{
    public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName.Contains(nameof(StoreTests)) ? 0 : 1);
    }
}

// a run of the host: its own player prefs and account, a server file that runs of one test share
public sealed class Game : IDisposable
{
    static readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    readonly string dir = Directory.CreateTempSubdirectory("quiz").FullName;

    public Game(string account, string server = null)
    {
        if (server != null)
        {
            File.WriteAllText(Path.Combine(dir, "server.json"), server);
        }
        Start(account);
    }

    public void Start(string account, string prefs = "prefs.json")
    {
        Driver.Reset();
        Environment.SetEnvironmentVariable("PLAYER_PREFS", Path.Combine(dir, prefs));
        Environment.SetEnvironmentVariable("PLAY_SERVER", Path.Combine(dir, "server.json"));
        Environment.SetEnvironmentVariable("PLAY_ACCOUNT", account);
        Console.SetOut(output);
        Program.Start();
        Run("wait 3");
    }

    public string Server { get { return File.ReadAllText(Path.Combine(dir, "server.json")); } }

    // what the commands printed
    public string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string command in commands)
        {
            Program.Run(command);
        }
        return output.ToString().Substring(from);
    }

    public void Until(Func<bool> condition, double seconds = 30)
    {
        for (int i = 0; i < seconds / Driver.FrameTime && !condition(); i++)
        {
            Driver.Frame();
        }
        Assert.True(condition(), "not reached in " + seconds + " s");
    }

    // a question is shown and its timer runs
    public static bool Asking(CanvasGroup questionUI, Slider timer)
    {
        return questionUI.interactable && questionUI.alpha == 1 && timer.value < timer.maxValue;
    }

    // the answer button whose text is the question's first, right answer, or the next one
    public static string Answer(Questions q, bool right)
    {
        string[] shown = { q.answerArnd, q.answerBrnd, q.answerCrnd, q.answerDrnd };
        int index = Array.IndexOf(shown, q.answerA);
        return "checkAnswer" + "ABCD"[right ? index : (index + 1) % 4];
    }

    // the penalty shot: taps inside both windows, or once at the start
    public void Shoot(Func<bool> started, Slider slider, Position window, bool score)
    {
        Until(started);
        if (score)
        {
            Until(() => slider.value >= window.positionA + 20);
            Run("tap");
            Until(() => slider.value <= window.positionB + 130);
        }
        Run("tap");
        Until(() => !started());
    }

    public static T Find<T>(string name = "GameManager")
    {
        return Driver.Objects.First(o => o.name == name).GetComponent<T>();
    }

    public static string Text(string name)
    {
        return Find<Text>(name).text;
    }

    public void Dispose()
    {
        Driver.Reset();
        Console.SetOut(console);
    }
}
