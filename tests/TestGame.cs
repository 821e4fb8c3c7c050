using System;
using System.IO;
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

    public void Dispose()
    {
        File.Delete(prefsPath);
    }
}
