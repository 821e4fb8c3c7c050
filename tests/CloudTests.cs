/*
 * Exercises device pairing, cloud saves, stats upload, an unreachable cloud and progress reset
 * against a local CloudServer. Each test runs inside WithCloud, which points GAME_WEBSERVICEURL at
 * a fresh loopback port, starts the server and a TestGame, and restores the variable and stops the
 * server afterwards. Pair walks the settings popup through pairing and returns the pair message.
 * Tests compare the server's recorded fields (saveCode, cloudTimestamp, stats, version) with
 * PlayerPrefs, so both sides of a sync are checked.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using BelbeRia;
using UnityEngine;
using Xunit;

public class CloudTests
{
    // Job: the Pair Device button shows a code, confirming pairs, the next scene load shows it paired.
    [Fact]
    public void PairDeviceShowsCodeAndPairs()
    {
        WithCloud((game, server) =>
        {
            // In the verbatim pattern, \\n matches a literal backslash followed by n, as the show
            // output prints the message's line breaks; group 1 captures the digits of the code.
            Match code = Regex.Match(Pair(game), @"Your pair code is\\n(\d+)\\n");
            Assert.True(code.Success);
            Assert.True(TG_Services.IsPaired);
            Assert.Equal(code.Groups[1].Value, PlayerPrefs.GetString("PairCode"));
            game.Do("quit");
            // Restart starts a new host on the same prefs file, so the paired state seen below can
            // only come from what was stored.
            game.Restart();
            game.Do("press SettingsButton");
            Assert.Contains("DeviceSummary: Device Paired\\nCloud Save Active", game.Do("show PopUpSettings"));
            Assert.StartsWith("no active object", game.Do("show PairDeviceButton"));
        });
    }

    // Job: a save reaches the cloud and a second, freshly paired game starts with it.
    [Fact]
    public void SaveReachesCloudAndSecondGameLoadsIt()
    {
        WithCloud((game, server) =>
        {
            Pair(game);
            game.Do("press CloseSettingsButton");
            game.EarnGold(5);
            game.Do("press SkillBuyButton");
            Assert.Contains("SkillLevel: LVL 1", game.Do("show SkillPanel"));
            game.Do("quit");
            // Quitting is expected to have pushed the save, so the server's save code and
            // timestamp must equal the local ones.
            Assert.Equal(PlayerPrefs.GetString("SaveFile"), server.saveCode);
            Assert.Equal(PlayerPrefs.GetInt("CloudTimestamp"), server.cloudTimestamp);
            // The second game gets its own new prefs file, so it starts unpaired at level 0 until
            // pairing pulls the cloud save.
            using (var second = new TestGame())
            {
                Assert.Contains("SkillLevel: LVL 0", second.Do("show SkillPanel"));
                Pair(second);
                // A short wait lets the downloaded save be applied before the level is read.
                second.Do("wait 0.2");
                Assert.Contains("SkillLevel: LVL 1", second.Do("show SkillPanel"));
                Assert.Equal(server.saveCode, PlayerPrefs.GetString("SaveFile"));
            }
        });
    }

    // Job: a save's stats reach the server within a minute of the next start.
    [Fact]
    public void StatsReachServerWithinAMinute()
    {
        WithCloud((game, server) =>
        {
            Pair(game);
            UnityEngine.Object.FindObjectOfType<Stats>().GetStat("Total Time Warps").value = 3;
            game.Do("quit");
            game.Restart();
            // Clearing drops any upload made during quit and start, so only an upload after
            // restart can satisfy the assert.
            server.stats.Clear();
            // 61 seconds covers the one-minute window plus a second of slack.
            game.Do("wait 61");
            // Max Arena is set again after start; the time warps come only from the save.
            Assert.Equal(3, server.stats["total_time_warps"]);
        });
    }

    // Job: a stat raised right before quit reaches the server.
    [Fact]
    public void StatRaisedBeforeQuitReachesServer()
    {
        WithCloud((game, server) =>
        {
            Pair(game);
            UnityEngine.Object.FindObjectOfType<Stats>().GetStat("Total Time Warps").value = 3;
            game.Do("quit");
            // No wait follows quit, so the upload must finish during quit itself.
            Assert.Equal(3, server.stats["total_time_warps"]);
        });
    }

    // Job: with the stand-in stopped the game runs on and pairing says the cloud is unreachable.
    [Fact]
    public void UnreachableCloudIsReportedAndGameRuns()
    {
        WithCloud((game, server) =>
        {
            // Stopping the server before pairing makes the pairing request fail.
            server.Stop();
            game.Do("press SettingsButton");
            game.Do("press PairDeviceButton");
            Assert.Contains("PairMessage: Cloud Not Reachable", game.Do("show PopUpPairDevice"));
            Assert.StartsWith("not interactable", game.Do("press PairConfirmButton"));
            game.Do("press PairCloseButton");
            Assert.Contains("PairDeviceButtonCaption: Pair Device", game.Do("show PopUpSettings"));
            Assert.False(PlayerPrefs.HasKey("PairCode"));
            game.Do("press CloseSettingsButton");
            // After two seconds the arena is still expected to show an enemy, showing that the
            // failed request did not stop play.
            game.Do("wait 2");
            Assert.Contains("enemy", game.Do("show Arena"));
        });
    }

    // Rule: Reset All Progress forces its fresh save onto the cloud.
    [Fact]
    public void ResetAllProgressForcesItsSaveOntoTheCloud()
    {
        WithCloud((game, server) =>
        {
            Pair(game);
            game.Do("press CloseSettingsButton");
            // Arena index 2 is loaded as a save would load it, to give the cloud a save that
            // differs from a fresh one.
            UnityEngine.Object.FindObjectOfType<Arena>().FromJson(new JSONObject("{\"arenaIndex\":2}"));
            // The pause and resume round trip is what gets this save onto the server, recorded as
            // version "0.2".
            game.Do("pause");
            game.Do("resume");
            Assert.Equal("0.2", server.version);
            game.Do("press SettingsButton");
            game.Do("press ResetAllProgressButton");
            game.Do("press YesButton");
            // The short wait lets the forced upload of the reset save arrive before the server's
            // version and save code are read.
            game.Do("wait 0.1");
            Assert.Equal("0.0", server.version);
            Assert.Equal(PlayerPrefs.GetString("SaveFile"), server.saveCode);
        });
    }

    /// <summary>
    /// Returns the pair message as shown before confirming, so callers can read the code; it leaves
    /// the settings popup open, which is why callers press CloseSettingsButton afterwards.
    /// </summary>
    private static string Pair(TestGame game)
    {
        game.Do("press SettingsButton");
        game.Do("press PairDeviceButton");
        string shown = game.Do("show PairMessage");
        game.Do("press PairConfirmButton");
        return shown;
    }

    private static void WithCloud(Action<TestGame, CloudServer> test)
    {
        // Binding to port 0 lets the OS pick a free port, which is read back and then released for
        // CloudServer to use.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The previous value is kept so the finally block can put it back.
        string url = Environment.GetEnvironmentVariable("GAME_WEBSERVICEURL");
        // Set before the TestGame is created, so the game reads this address when it starts.
        Environment.SetEnvironmentVariable("GAME_WEBSERVICEURL", "http://127.0.0.1:" + port + "/");
        var server = new CloudServer(port);
        server.Start();
        try
        {
            // The game is disposed inside the try, before the server is stopped.
            using (var game = new TestGame())
            {
                test(game, server);
            }
        }
        finally
        {
            server.Stop();
            Environment.SetEnvironmentVariable("GAME_WEBSERVICEURL", url);
        }
    }
}
