/*
 * Plays the arena through TestGame's text commands and checks waves, clicks, coins, boss timers,
 * the wave strip, tracers, time cubes and the rainbow ball. BossTime, Tile and Nth read the "show"
 * output, the last two turning a wave number into the clone name that "press" needs; KillShape,
 * Stat, All and Single reach the scene directly, so a test can kill a whole shape or count live
 * objects without clicking. Waits between steps give spawns, coin flights and timers time to run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ArenaTests
{
    [Fact]
    public void StartSpawnsWaveOneAndShowsHud()
    {
        // Job: start.
        using (var game = new TestGame())
        {
            // Nothing spawns before the first wait; wave 1 then starts with 10 enemies to kill.
            Assert.Empty(Arena.GetBoxEnemies());
            game.Do("wait 2");
            string hud = game.Do("show HUD");
            Assert.Equal(1, Arena.GetCurArenaIndex());
            Assert.Contains("GoldValue: 0", hud);
            Assert.Contains("EnemiesLeftValue: 10", hud);
            Assert.Matches(@"enemy Arena/BoxEnemy\(Clone\) at \d+ \d+ HP", game.Do("show Arena"));
        }
    }

    [Fact]
    public void ClickAtEnemyKillsIt()
    {
        // Job: shoot by clicking.
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            // A click on empty space still counts: two clicks, one kill, Total Clicks 2, and the
            // tutorial hint goes away.
            game.Do("click 10 10");
            Assert.Single(Arena.GetBoxEnemies());
            Assert.Contains("Click the blocks to destroy them", game.Do("show Tutorials"));
            game.Do("click " + game.FirstEnemy());
            Assert.Empty(Arena.GetBoxEnemies());
            Assert.Equal(2, Stat("Total Clicks"));
            Assert.Contains("EnemiesLeftValue: 9", game.Do("show HUD"));
            Assert.Equal("", game.Do("show Tutorials"));
            // Coins from each kill float over the blocks about it; every click still hits one.
            game.AtWave(4);
            game.Do("wait 2");
            for (int i = 0; i < 30; i++)
            {
                double hp = Arena.GetBoxEnemies().Sum(b => b.GetHP());
                game.Do("click " + game.FirstEnemy());
                // Each of the 30 clicks must lower the blocks' total HP.
                Assert.True(Arena.GetBoxEnemies().Sum(b => b.GetHP()) < hp);
            }
        }
    }

    [Fact]
    public void KilledBlockDropsCoinThatFliesToCounterOnHover()
    {
        // Job: collect gold.
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            string at = game.FirstEnemy();
            game.Do("click " + at);
            // Moving away keeps the coin uncollected, so 0.3 s later the bank is still empty.
            game.Do("move 10 10");
            Gold coin = Single<Gold>();
            Assert.Equal(1, coin.goldValue);
            game.Do("wait 0.3");
            Assert.Equal(0, GoldBank.TotalGold());
            // Hovering over the coin's spot starts its flight: within 0.3 s it covers over half
            // the way to the gold counter, and 0.3 s more banks its 1 gold.
            game.Do("move " + at);
            float before = Vector3.Distance(coin.transform.position, WidgetGold.GetPosition());
            game.Do("wait 0.3");
            Assert.True(Vector3.Distance(coin.transform.position, WidgetGold.GetPosition()) < before / 2);
            game.Do("wait 0.3");
            Assert.Equal(1, GoldBank.TotalGold());
        }
    }

    [Fact]
    public void ClearWaveThenFailAndBeatBossOnItsTimer()
    {
        // Job: clear waves, beat and fail a boss.
        using (var game = new TestGame())
        {
            game.AtWave(4);
            game.Do("wait 2");
            // Ten shape kills, 0.6 s apart so the next shape can appear, clear wave 4 and open
            // boss wave 5.
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(4, Arena.GetCurArenaIndex());
                KillShape();
                game.Do("wait 0.6");
            }
            Assert.Equal(5, Arena.GetCurArenaIndex());
            string hud = game.Do("show HUD");
            Assert.Equal("29.9", BossTime(game));
            Assert.DoesNotContain("EnemiesLeftValue", hud);
            // After 30.2 s the boss has failed: blocks gone, timer 0.0; 0.5 s later the same wave
            // is back at full HP, compared to 6 decimal places.
            game.Do("wait 30.2");
            Assert.Empty(Arena.GetBoxEnemies());
            Assert.Equal("0.0", BossTime(game));
            game.Do("wait 0.5");
            Assert.Equal(5, Arena.GetCurArenaIndex());
            Assert.Equal(Arena.GetArenaHP(5), Arena.RemainingArenaHP(), 6);
            game.Do("wait 1");
            // A kill within time freezes the timer: the value read after 1 s is unchanged 2 s
            // later, and 0.6 s on, wave 6 is unlocked with 10 enemies left.
            KillShape();
            game.Do("wait 1");
            string left = BossTime(game);
            Assert.NotEqual("0.0", left);
            game.Do("wait 2");
            Assert.Equal(left, BossTime(game));
            Assert.Equal(5, Arena.GetCurArenaIndex());
            game.Do("wait 0.6");
            Assert.Equal(6, Arena.GetMaxArenaIndex());
            Assert.Contains("EnemiesLeftValue: 10", game.Do("show HUD"));
        }
    }

    [Fact]
    public void WaveStripStepsToPreviousAndNextWave()
    {
        // Job: step to the previous / next wave.
        using (var game = new TestGame())
        {
            game.AtWave(5);
            game.Do("wait 2");
            // From unbeaten wave 5 the next tile is disabled and the previous one can be pressed.
            Assert.StartsWith("not interactable", game.Do("press " + Tile(game, 6)));
            Assert.Equal("", game.Do("press " + Tile(game, 4)));
            Assert.Equal(4, Arena.GetCurArenaIndex());
            // A beaten wave shows neither enemies left nor a boss timer.
            string hud = game.Do("show HUD");
            Assert.DoesNotContain("EnemiesLeftValue", hud);
            Assert.DoesNotContain("BossTimerValue", hud);
            Assert.StartsWith("not interactable", game.Do("press " + Tile(game, 3)));
            // Eleven shape kills on revisited wave 4 keep the game there; the wave-5 tile then
            // returns to the boss.
            for (int i = 0; i < 11; i++)
            {
                KillShape();
                game.Do("wait 0.6");
            }
            Assert.Equal(4, Arena.GetCurArenaIndex());
            game.Do("press " + Tile(game, 5));
            Assert.Equal(5, Arena.GetCurArenaIndex());
            Assert.Contains("BossTimerValue", game.Do("show HUD"));
        }
    }

    [Fact]
    public void WaveIsAShapeWhoseBlocksAddUpToTheWaveHP()
    {
        // Job: waves built from a shape (issue 6) of whole-unit blocks that pay for their HP (issue 13).
        using (var game = new TestGame())
        {
            // At 2.1 s wave 1 shows a lone 1-HP block; once it dies, one white block carrying the
            // whole wave's 10 HP follows.
            game.Do("wait 2.1");
            Assert.Contains("WaveHPText: 1 HP", game.Do("show HUD"));
            game.Do("click " + game.FirstEnemy());
            game.Do("wait 0.6");
            BoxEnemy block = Assert.Single(Arena.GetBoxEnemies());
            Assert.Equal(BoxEnemy.WHITE, block.enemyType);
            Assert.Equal(Arena.GetArenaHP(1), block.GetHP());
            Assert.Contains("WaveHPText: 10 HP", game.Do("show HUD"));
            KillShape();
            game.Do("wait 4");
            // ceil(HP / 15) for the first block (1 HP) and the shape (10 HP).
            Assert.Equal(2, GoldBank.TotalGold());
        }
    }

    [Fact]
    public void ShotsLeaveTracersAndCriticalOnesAreMarked()
    {
        // Job: tracers (issue 6).
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            // Clicks go on until the first critical strike, at most 100; each leaves one tracer,
            // marked critical exactly when that click raised the critical counter, stretched past
            // 5 along z and gone 0.6 s later. The loop stops at the first critical, so the count
            // ends at 1.
            for (int i = 0; i < 100 && Stat("Total Critical Strikes") == 0; i++)
            {
                game.Do("click " + game.FirstEnemy());
                Tracer tracer = Single<Tracer>();
                Assert.Equal(Stat("Total Critical Strikes") > 0, tracer.isCritical);
                Assert.True(tracer.transform.localScale.z > 5);
                game.Do("wait 0.6");
                Assert.Empty(All<Tracer>());
            }
            Assert.Equal(1, Stat("Total Critical Strikes"));
        }
    }

    [Fact]
    public void BossFromWave100DropsTimeCubesThatRaiseTheWarpReward()
    {
        // Job: time cubes (issue 6).
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            GoldBank.AddGold(1e13);
            // The pistol upgrade and then every ability are bought so the unlock panel becomes the
            // time-warp panel.
            for (int i = 0; i < 12 && Skills.GetClickPistolSkill().curPurchasedUpgrades == 0; i++)
            {
                game.Do("press SkillBuyButton");
            }
            for (int i = 0; i < ActiveAbilities.GetAbilities().Length; i++)
            {
                game.Do("press UnlockButton");
            }
            game.AtWave(100);
            game.Do("wait 2");
            Assert.Contains("WarpReward: Unlocks when you collect some Time Cubes", game.Do("show AbilityUnlocks"));
            // Killing wave 100's one time-cube block releases 10 cubes, which add to the reward
            // only once collected: 0 right after, 10 once all are gone 3.5 s later.
            BoxEnemy cube = Arena.GetBoxEnemies().Single(b => b.enemyType == BoxEnemy.TIME_CUBE);
            cube.ApplyDamage(cube.GetHP());
            game.Do("wait 0.1");
            Assert.Equal(10, All<TimeCube>().Count);
            Assert.Equal(0UL, Object.FindObjectOfType<NewGamePlus>().GetTimeCubesReward());
            game.Do("wait 3.5");
            Assert.Empty(All<TimeCube>());
            Assert.Contains("WarpReward: Start a new timeline to receive 10 Time Cubes", game.Do("show AbilityUnlocks"));
        }
    }

    [Fact]
    public void ClickedRainbowBallPaysGoldAtOnceWithoutAds()
    {
        // Job: rainbow ball (issue 7).
        using (var game = new TestGame())
        {
            game.Do("wait 2");
            // The ball's screen point, rounded, is where every click in this test goes.
            Vector3 ball = Camera.main.WorldToScreenPoint(Object.FindObjectOfType<RainbowBall>().ballT.position);
            // Before its first visit and after a visit's 60 s the ball is not there; during one, a
            // click pays once.
            string click = "click " + Math.Round(ball.x) + " " + Math.Round(ball.y);
            game.Do(click);
            Assert.Equal(0, Stat("Total Rainbow Ball Kills"));
            WaitForBall(game);
            game.Do("wait 60");
            Assert.Null(GameHost.FindActive("RainbowBall"));
            game.Do(click);
            Assert.Equal(0, Stat("Total Rainbow Ball Kills"));
            WaitForBall(game);
            game.Do(click);
            // Two clicks on a visiting ball give one kill, since the first removes it, and no
            // yes/no popup comes first.
            game.Do(click);
            Assert.Equal(1, Stat("Total Rainbow Ball Kills"));
            Assert.Null(GameHost.FindActive("RainbowBall"));
            Assert.DoesNotContain("YesNoMessage", game.Do("show PopUps"));
            Assert.Contains("AlertText: 13 Gold", game.Do("show Alerts"));
            game.Do("wait 1");
            Assert.Equal(20, GoldBank.TotalGold());
        }
    }

    [Fact]
    public void MajorBossRetryRebuildsItsShapeWithoutASecondTimeCube()
    {
        // Rules under jobs 5, 6, 8: a seeded major boss shape; time cubes once per wave and warp.
        using (var game = new TestGame())
        {
            game.AtWave(100);
            game.Do("wait 2");
            // Wave 100's block layout must come back unchanged after stepping to wave 99 and back,
            // with no second time cube.
            string shape = Shape();
            BoxEnemy cube = Arena.GetBoxEnemies().Single(b => b.enemyType == BoxEnemy.TIME_CUBE);
            cube.ApplyDamage(cube.GetHP());
            game.Do("press " + Tile(game, 99));
            Assert.Equal(99, Arena.GetCurArenaIndex());
            Assert.Equal("", game.Do("press " + Tile(game, 100)));
            Assert.Equal(100, Arena.GetCurArenaIndex());
            Assert.Equal(shape, Shape());
            Assert.DoesNotContain(Arena.GetBoxEnemies(), b => b.enemyType == BoxEnemy.TIME_CUBE);
        }
    }

    private static void WaitForBall(TestGame game)
    {
        // Waits in 10 s steps, up to 70 steps (700 s), until the ball is active.
        for (int i = 0; i < 70 && GameHost.FindActive("RainbowBall") == null; i++)
        {
            game.Do("wait 10");
        }
    }

    private static string Shape()
    {
        // Sorting the position strings makes the result independent of the enemy list's order.
        return string.Join(";", Arena.GetBoxEnemies().Select(b => b.transform.position).Select(p => p.x + "," + p.y + "," + p.z).OrderBy(p => p));
    }

    private static double Stat(string name)
    {
        return Object.FindObjectOfType<Stats>().GetStat(name).value;
    }

    private static string BossTime(TestGame game)
    {
        // Takes the text after "BossTimerValue: " up to whitespace; with no timer shown the match
        // fails and "" comes back.
        return Regex.Match(game.Do("show BossTimer"), @"BossTimerValue: (\S+)").Groups[1].Value;
    }

    private static string Tile(TestGame game, int wave)
    {
        return Nth(game, "ArenaPreviews", "ArenaPreview(Clone)", "ArenaPreviewNumber: " + wave);
    }

    private static string Nth(TestGame game, string under, string name, string label)
    {
        // The label's ':' becomes '(#\d+)?:', so "ArenaPreviewNumber: 5" also matches a line
        // ending "/ArenaPreviewNumber#3: 5"; the captured "#3" is appended to name, giving
        // "ArenaPreview(Clone)#3", or the bare name when no suffix is shown. Multiline makes '$'
        // match each line's end.
        Match m = Regex.Match(game.Do("show " + under), "/" + Regex.Escape(label).Replace(":", @"(#\d+)?:") + "$", RegexOptions.Multiline);
        Assert.True(m.Success);
        return name + m.Groups[1].Value;
    }

    private static List<T> All<T>() where T : Component
    {
        // Only objects active in the hierarchy count, so hidden ones drop out.
        return Engine.GetAllObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>()).Where(c => c != null).ToList();
    }

    private static T Single<T>() where T : Component
    {
        return Assert.Single(All<T>());
    }

    private static void KillShape()
    {
        // Works on a copy so the loop is unaffected if a kill changes the list; each block takes
        // exactly its HP in damage.
        foreach (BoxEnemy enemy in Arena.GetBoxEnemies().ToList())
        {
            enemy.ApplyDamage(enemy.GetHP());
        }
    }
}
