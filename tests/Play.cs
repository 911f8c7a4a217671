using System;
using System.Diagnostics;
using System.IO;
using Leaderboard;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The game started as example/ starts it, in a data folder of its own, with its own leaderboard
/// server; commands are the start's. No script may throw along the way.
/// </summary>
public sealed class Play : IDisposable
{
    public readonly string Data = Directory.CreateTempSubdirectory("bricks-").FullName;
    public readonly LeaderboardServer Server = new LeaderboardServer();

    public Play(string save = null, string prefs = null)
    {
        if (save != null)
            File.WriteAllText(Path.Combine(Data, "settings.dat"), save);
        if (prefs != null)
            File.WriteAllText(Path.Combine(Data, "playerprefs.json"), prefs);
        Game.Setup(Data, 1, Server.Url);
    }

    public string Do(params string[] commands)
    {
        string status = "";
        foreach (string c in commands)
            status = Game.Do(c);
        return status;
    }

    public GM Gm => GM.instance;
    public Transition Ui => Transition.instance;
    public GameController Gc => GameController.instance;

    public void ToMenu() => Do("wait 3");
    public void StartLevel(int n) => Do("wait 3", "level " + n, "wait 4");

    /// <summary>Level 1's bricks stand in one column over the paddle; three straight bounces win it.</summary>
    public void WinLevelOne() => Do("wait 3", "level 1", "wait 4", "tap", "wait 12");

    /// <summary>Runs frames until the condition holds; answers from the server arrive in real time.</summary>
    public bool Until(Func<bool> condition)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition() && clock.Elapsed.TotalSeconds < 10)
            Engine.Frame();
        return condition();
    }

    public void Dispose()
    {
        Server.Dispose();
        Directory.Delete(Data, true);
        Assert.Empty(Engine.Errors);
    }
}
