using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

// The engine stand-in and the game keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the host does, with its own PlayerPrefs file, and drives it with the
/// host's commands.
/// </summary>
public class TestGame : IDisposable
{
    public GameHost host;
    public readonly string prefsPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".json");

    public TestGame()
    {
        Restart();
    }

    /// <summary>
    /// A new start on the same PlayerPrefs file, as after quitting the game.
    /// </summary>
    public void Restart()
    {
        host = new GameHost();
        host.Start(prefsPath);
    }

    public string Do(string line)
    {
        return host.Execute(line);
    }

    /// <summary>
    /// Puts the game at the given wave, as a save would.
    /// </summary>
    public static void SetWave(int wave)
    {
        UnityEngine.Object.FindObjectOfType<Arena>().FromJson(new JSONObject("{\"arenaIndex\":" + wave + ",\"maxArenaIndex\":" + wave + "}"));
    }

    /// <summary>
    /// A new start on a save at the given wave.
    /// </summary>
    public void AtWave(int wave)
    {
        SetWave(wave);
        Do("pause");
        Restart();
    }

    /// <summary>
    /// "X Y", the screen position of the first live enemy that show lists, or null.
    /// </summary>
    public string FirstEnemy()
    {
        Match m = Regex.Match(Do("show Arena"), @"enemy \S+ at (\S+ \S+) HP");
        return m.Success ? m.Groups[1].Value : null;
    }

    /// <summary>
    /// Clicks the first live enemy, or waits while there is none.
    /// </summary>
    public void ClickAnEnemy()
    {
        string at = FirstEnemy();
        Do(at == null ? "wait 0.5" : "click " + at);
    }

    /// <summary>
    /// Clicks enemies until the bank holds the gold, then lets the coins land.
    /// </summary>
    public void EarnGold(double gold)
    {
        for (int i = 0; i < 300 && GoldBank.TotalGold() < gold; i++)
        {
            ClickAnEnemy();
        }
        Do("wait 4");
    }

    public void Dispose()
    {
        File.Delete(prefsPath);
    }
}
