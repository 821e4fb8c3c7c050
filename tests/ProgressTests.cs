/*
 * Drives the game through TestGame commands and checks progress: kill stats, achievements and
 * their alerts, the stats panel, the time warp and respec that restart the timeline, artifact
 * purchases and hints, and tutorial hints. The private helpers look up Stats and NewGamePlus in
 * the scene on every call, so they read the objects that are current after a warp or restart has
 * replaced the scene. Most tests set state directly (a stat value, gold, time cubes), then press
 * named buttons and wait before reading results.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ProgressTests
{
    /// <summary>
    /// Looks the Stats object up on each call instead of caching it, because a warp or restart
    /// replaces it.
    /// </summary>
    private static Stats.Stat Stat(string name)
    {
        return Object.FindObjectOfType<Stats>().GetStat(name);
    }

    private static NewGamePlus NewGamePlus()
    {
        return Object.FindObjectOfType<NewGamePlus>();
    }

    private static Artifact Artifact(Artifact.ArtifactType type)
    {
        return Artifacts.GetArtifact(type);
    }

    /// <summary>
    /// Clicks until Total Kills has risen by the requested amount, capped at 300 clicks so a run
    /// that cannot kill ends the loop; the caller's asserts then fail instead of the test hanging.
    /// </summary>
    private static void Kill(TestGame game, int kills)
    {
        // The target is relative to the current value, so the helper also works after a test has
        // set the stat by hand.
        double target = Stat("Total Kills").value + kills;
        for (int i = 0; i < 300 && Stat("Total Kills").value < target; i++)
        {
            game.ClickAnEnemy();
        }
    }

    /// <summary>
    /// Shared press sequence for the pistol upgrade step, used both to own all abilities and to
    /// reach the ability hint in the tutorial test.
    /// </summary>
    private static void BuyPistolUpgrade(TestGame game)
    {
        game.Do("press BuyMultiple");
        game.Do("press SkillBuyButton");
        game.Do("press SkillBuyButton");
    }

    /// <summary>
    /// The large gold grant makes every unlock press affordable; one UnlockButton press is made per
    /// ability that GetAbilities returns.
    /// </summary>
    private static void OwnAllAbilities(TestGame game)
    {
        GoldBank.AddGold(1e13);
        BuyPistolUpgrade(game);
        for (int i = 0; i < ActiveAbilities.GetAbilities().Length; i++)
        {
            game.Do("press UnlockButton");
        }
    }

    /// <summary>
    /// Adds the reward and warps at once, so the cubes move into the banked total (as the warp test
    /// shows); the wait lets the warp finish before the test goes on.
    /// </summary>
    private static void BankTimeCubes(TestGame game, ulong cubes)
    {
        global::NewGamePlus.AddTimeCubesReward(cubes);
        NewGamePlus().DoTimeWarp();
        game.Do("wait 1");
    }

    // Job 1: killing enemies raises Total Kills and the colour kill stats.
    [Fact]
    public void KillingEnemiesRaisesKillStats()
    {
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            // Kill needs the 2-second wait above, presumably so that enemies are present to click.
            Kill(game, 5);
            Assert.Equal(5, Stat("Total Kills").value);
            Assert.True(Stat("Total Red Kills").value > 0 && Stat("Total White Kills").value + Stat("Total Gold Kills").value > 0);
            // Every kill is counted in exactly one colour stat, so the four colours must add up to
            // the 5 kills.
            Assert.Equal(5, Stat("Total Red Kills").value + Stat("Total White Kills").value + Stat("Total Gold Kills").value + Stat("Total Rainbow Kills").value);
        }
    }

    // Job 2: reaching a threshold unlocks once, alerts, raises the DPS multiplier and the list progress.
    [Fact]
    public void AchievementUnlocksOnceWithAlertMultiplierAndProgress()
    {
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            // Setting the stat to one short of 100 means that the next kill crosses the threshold.
            Stat("Total Kills").value = 99;
            int unlocks = 0;
            // Counts every non-null unlock raised, so a second unlock for the same achievement
            // would make the count 2.
            Achievements.onAchievementUnlocked.AddListener(a => unlocks += a == null ? 0 : 1);
            // Entering the tile shows its name and the progress line, which reads 99 / 100 before
            // the threshold.
            game.Do("enter Achievement(Clone)#3");
            Assert.Contains("Block Breaker", game.Do("show Achievement(Clone)#3"));
            Assert.Contains("99 / 100", game.Do("show Achievement(Clone)#3"));
            // Two kills take the count from 99 to 101, past the threshold; the achievement must
            // still unlock only once.
            Kill(game, 2);
            Assert.Equal(1, unlocks);
            string alert = game.Do("show Alerts");
            Assert.Contains("AlertHeader: Achieved Block Breaker", alert);
            Assert.Contains("AlertText: +10% DPS", alert);
            Assert.Contains("AchievementsProgress: 13%", game.Do("show AchievementsPanel"));
            // The +10% shown in the alert gives a multiplier of 1 + 0.1 = 1.1.
            Assert.Equal(1.1, Achievements.GetDPSMultiplier(), 6);
        }
    }

    // Job 3: stats and the achievements they give survive a save and a restart, without a new alert.
    [Fact]
    public void StatsAndAchievementsSurviveRestart()
    {
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            Stat("Total Kills").value = 99;
            Kill(game, 1);
            // Quitting saves, and Restart then loads that save into a fresh scene.
            game.Do("quit");
            game.Restart();
            Assert.Equal(100, Stat("Total Kills").value);
            Assert.Equal(1.1, Achievements.GetDPSMultiplier(), 6);
            Assert.Contains("AchievementsProgress: 13%", game.Do("show AchievementsPanel"));
            // Raising the kills again after the load must not alert again, because the unlock is
            // restored as already achieved.
            Stat("Total Kills").value++;
            game.Do("wait 1");
            Assert.DoesNotContain("Achieved", game.Do("show Alerts"));
        }
    }

    // Job 4: the stats panel shows the stat values as they change.
    [Fact]
    public void StatsPanelShowsChangedValues()
    {
        using (var game = new TestGame())
        {
            Assert.Contains("Total Kills: <color=#fff>0</color>", game.Do("show StatsPanel"));
            game.Do("wait 2");
            Kill(game, 1);
            // The panel is read only after a wait, so it must have picked up the new kill by then.
            game.Do("wait 5");
            Assert.Contains("Total Kills: <color=#fff>1</color>", game.Do("show StatsPanel"));
        }
    }

    // Job 5: the time warp, confirmed through the yes/no popup, banks the cubes and restarts the timeline.
    [Fact]
    public void TimeWarpBanksCubesAndRestartsTimeline()
    {
        using (var game = new TestGame())
        {
            OwnAllAbilities(game);
            // Before the wave and the reward are set, the warp button cannot be pressed.
            Assert.Contains("not interactable", game.Do("press WarpButton"));
            TestGame.SetWave(12);
            global::NewGamePlus.AddTimeCubesReward(5);
            game.Do("press WarpButton");
            Assert.Contains("receive 5 Time Cubes", game.Do("show YesNoPanel"));
            // No closes the popup and leaves the cubes unbanked and the wave where it was.
            game.Do("press NoButton");
            Assert.Contains("no active object", game.Do("show YesNoPanel"));
            Assert.Equal(0UL, NewGamePlus().GetTotalTimeCubes());
            Assert.Equal(12, Arena.GetCurArenaIndex());
            game.Do("press WarpButton");
            game.Do("press YesButton");
            // After Yes and a wait the reward has moved into the total (0 to 5), the reward is
            // cleared, and gold, purchased abilities and the arena are back at their starting
            // values.
            game.Do("wait 1");
            Assert.Equal(5UL, NewGamePlus().GetTotalTimeCubes());
            Assert.Equal(0UL, NewGamePlus().GetTimeCubesReward());
            Assert.Equal(1, Arena.GetCurArenaIndex());
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal(0, ActiveAbilities.GetPurchasedAbilityTotal());
            Assert.Contains("TimeCubeCount: 5", game.Do("show TimeCubes"));
            // Five cubes give 1.5x here, and the pause test's comment gives 2x for 10 cubes; both
            // fit 0.1x per cube.
            Assert.Contains("1.5x DPS", game.Do("show TimeCubes"));
        }
    }

    // Job 6: the time-cube counter opens the artifacts; an affordable unlocked tile buys, others do not.
    [Fact]
    public void ArtifactTileBuysWhenUnlockedAndAffordable()
    {
        using (var game = new TestGame())
        {
            BankTimeCubes(game, 2);
            // The artifacts panel stays hidden until the time-cube counter is pressed.
            Assert.Contains("no active object", game.Do("show ArtifactsPanel"));
            game.Do("press TimeCubes");
            game.Do("press ArtifactTeamDPS");
            Assert.Equal(1u, Artifact(global::Artifact.ArtifactType.TeamDPS).GetLevel());
            // Level 1 of TeamDPS cost one cube: the count went from 2 to 1.
            Assert.Contains("TimeCubeCount: 1", game.Do("show TimeCubes"));
            game.Do("enter ArtifactTeamDPS");
            string tile = game.Do("show ArtifactTeamDPS");
            Assert.Contains("Level: 1 of 500", tile);
            Assert.Contains("Description: Now:\\n1.2", tile);
            Assert.Equal(1.2, Artifacts.GetTeamDPSMultiplier(), 6);
            // BossTimer stays at level 0 even though a cube is left.
            game.Do("press ArtifactBossTimer");
            Assert.Equal(0u, Artifact(global::Artifact.ArtifactType.BossTimer).GetLevel());
            game.Do("press ArtifactTeamDPS");
            // With one cube left, only the first of these two presses buys: the level ends at 2
            // and the total at 0, so the second press finds nothing to spend.
            game.Do("press ArtifactTeamDPS");
            Assert.Equal(2u, Artifact(global::Artifact.ArtifactType.TeamDPS).GetLevel());
            Assert.Equal(0UL, NewGamePlus().GetTotalTimeCubes());
        }
    }

    // Job 7: respec, confirmed, refunds the spent cubes and restarts the timeline; No does nothing.
    [Fact]
    public void RespecRefundsCubesAndRestartsTimeline()
    {
        using (var game = new TestGame())
        {
            BankTimeCubes(game, 3);
            game.Do("press TimeCubes");
            game.Do("press ArtifactTeamDPS");
            // Gold and a later wave are set, so the restart can be seen to clear them.
            GoldBank.AddGold(100);
            TestGame.SetWave(12);
            game.Do("press RespecButton");
            game.Do("press NoButton");
            // No leaves the spent cube spent: 3 − 1 = 2.
            Assert.Equal(2UL, NewGamePlus().GetTotalTimeCubes());
            game.Do("press RespecButton");
            game.Do("press YesButton");
            game.Do("wait 1");
            // Yes refunds the cube spent on TeamDPS (back to 3), clears its level, restarts at
            // arena 1 with no gold and counts one redo.
            Assert.Equal(3UL, NewGamePlus().GetTotalTimeCubes());
            Assert.Equal(0u, Artifact(global::Artifact.ArtifactType.TeamDPS).GetLevel());
            Assert.Equal(1, Arena.GetCurArenaIndex());
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal(1, Stat("Total Redos").value);
        }
    }

    // Job 8: the pistol and ability hints show in turn and go away as each step is done.
    [Fact]
    public void TutorialHintsFollowPistolAndAbilitySteps()
    {
        using (var game = new TestGame())
        {
            // Reads the Tutorials text again on each call, so every check sees the current hints.
            Func<string, bool> shown = text => game.Do("show Tutorials").Contains(text);
            Assert.False(shown("Upgrade your Click Pistol"));
            // Five gold is enough to bring up the pistol hint; the wait gives it time to show.
            GoldBank.AddGold(5);
            game.Do("wait 1");
            Assert.True(shown("Upgrade your Click Pistol"));
            game.Do("press SkillBuyButton");
            Assert.False(shown("Upgrade your Click Pistol"));
            GoldBank.AddGold(1e4);
            // Doing the pistol upgrade brings up the ability-unlock hint, and the use hint appears
            // only once an ability has been unlocked.
            BuyPistolUpgrade(game);
            Assert.True(shown("Unlock an Active Ability"));
            Assert.False(shown("Use your Active Ability"));
            game.Do("press UnlockButton");
            Assert.False(shown("Unlock an Active Ability"));
            Assert.True(shown("Use your Active Ability"));
            game.Do("press AbilityButton(Clone)");
            Assert.False(shown("Use your Active Ability"));
        }
    }

    // Jobs 2, 5: after a warp reloads the scene, alerts still queue one by one and the tutorials stay off.
    [Fact]
    public void AfterWarpAlertsQueueAndTutorialsStayOff()
    {
        using (var game = new TestGame())
        {
            // Warps with no cubes, only so that the rest of the test runs in the scene loaded
            // after a warp.
            BankTimeCubes(game, 0);
            GoldBank.AddGold(1e6);
            game.Do("wait 1");
            // One million gold earns two achievements at once; the first alert shows right away
            // and the second only after the first has had its time.
            Assert.Contains("AlertHeader: Achieved Gold Digger", game.Do("show Alerts"));
            game.Do("wait 3");
            Assert.Contains("AlertHeader: Achieved Tycoon", game.Do("show Alerts"));
            // FindActive returns null for these tutorial objects, which shows that the reloaded
            // scene keeps them off.
            Assert.Null(GameHost.FindActive("TutorialDestroyBlock"));
            Assert.Null(GameHost.FindActive("TutorialUpgradeClickDamage"));
        }
    }

    // Job 6: a locked tile's press opens its hint, another tile's swaps it, its own closes it; buying a
    // prerequisite unlocks its dependants; a maxed tile is full; levels survive a restart.
    [Fact]
    public void ArtifactPrerequisitesMaxLevelAndRestart()
    {
        using (var game = new TestGame())
        {
            BankTimeCubes(game, 7);
            game.Do("press TimeCubes");
            // Pressing a locked tile opens its hint instead of buying it.
            game.Do("press ArtifactRocketSplashDiagonal");
            Assert.Contains("Hint/Name: Rocket Splash Diagonal", game.Do("show ArtifactRocketSplashDiagonal"));
            // Pressing another locked tile moves the hint to that tile, and pressing it again
            // closes the hint.
            game.Do("press ArtifactNeverMissFlak");
            Assert.DoesNotContain("Hint", game.Do("show ArtifactRocketSplashDiagonal"));
            Assert.Contains("Hint/Name: Never Miss Flak", game.Do("show ArtifactNeverMissFlak"));
            game.Do("press ArtifactNeverMissFlak");
            Assert.DoesNotContain("Hint", game.Do("show ArtifactNeverMissFlak"));
            // Buying TeamDPS unlocks RocketSplashDiagonal, which can then be bought.
            game.Do("press ArtifactTeamDPS");
            game.Do("press ArtifactRocketSplashDiagonal");
            Assert.Contains("Cost: FULL", game.Do("show ArtifactRocketSplashDiagonal"));
            // A tile marked FULL does not spend on another press; 7 cubes less 1 for TeamDPS
            // leaves 6, and 1 remains, so 5 went to the diagonal splash.
            game.Do("press ArtifactRocketSplashDiagonal");
            Assert.Equal(1UL, NewGamePlus().GetTotalTimeCubes());
            game.Do("quit");
            game.Restart();
            Assert.Equal(1UL, NewGamePlus().GetTotalTimeCubes());
            // The splash distance, the team multiplier and both unlocked states come back from the
            // save after the restart.
            Assert.Equal(3.0f, Artifacts.GetRocketSpashDistance());
            Assert.Equal(1.2, Artifacts.GetTeamDPSMultiplier(), 6);
            Assert.False(Artifact(global::Artifact.ArtifactType.RocketSplashDiagonal).IsLocked());
            Assert.False(Artifact(global::Artifact.ArtifactType.NeverMissFlak).IsLocked());
        }
    }

    // Rule under job 6: criticals hit harder before the Critical Strike Multiplier artifact, which adds 1x a level.
    [Fact]
    public void CriticalMultiplierArtifactAddsOnePerLevel()
    {
        using (var game = new TestGame())
        {
            // The first four tiles are bought in order before the critical multiplier tile; 31
            // cubes are banked to pay for all of them.
            BankTimeCubes(game, 31);
            game.Do("press TimeCubes");
            foreach (string tile in new[] { "DamageTargeted", "ClickDamageRed", "ClickDamageWhite", "CriticalStrikeChance" })
            {
                game.Do("press Artifact" + tile);
            }
            // Parses the number in front of the x from the Critical Strike Multiplier line of the
            // stats list; Parse throws if the line is not there.
            Func<double> shown = () => double.Parse(System.Text.RegularExpressions.Regex.Match(game.Do("show StatsList"), @"Critical Strike Multiplier: <color=#fff>([\d.]+)x").Groups[1].Value);
            game.Do("wait 5");
            double before = shown();
            Assert.True(before > 1);
            game.Do("press ArtifactCriticalStrikeMultiplier");
            game.Do("wait 5");
            // One level of the artifact must add exactly 1 to the multiplier shown before it was
            // bought.
            Assert.Equal(before + 1, shown(), 6);
        }
    }
}
