/*
 * Drives a TestGame through text commands and checks the active abilities through the game's
 * static APIs: buying them in order, their ready, active and recharging cycle, activate-all, their
 * effects on shots, gold and hero DPS, and what a restart or time warp does to them. Unlock must
 * run first in each test, since the unlock panel is absent until the first click-pistol upgrade is
 * owned. An empty reply from Do means success; "not interactable" or "no active object" means a
 * disabled or missing button.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using State = ActiveAbilities.Ability.State;
using Type = ActiveAbilities.AbilityType;

public class AbilitiesTests
{
    /// <summary>
    /// Row1 alone is Automatic Fire, the first ability bought; the tests append "#2" to "#5" for
    /// the later buttons of this row in unlock order, and AbilityRow2 holds the row after.
    /// </summary>
    private const string Row1 = "AbilityRow1/AbilityButton(Clone)";

    private static ActiveAbilities.Ability Ab(Type type)
    {
        return ActiveAbilities.GetAbility(type);
    }

    private static double Stat(string name)
    {
        return Object.FindObjectOfType<Stats>().GetStat(name).value;
    }

    /// <summary>
    /// Buys the first click-pistol upgrade from 1000 added gold, adds the given gold, then presses
    /// UnlockButton count times, asserting each press works; count 0 only opens the panel.
    /// </summary>
    private static void Unlock(TestGame game, int count, double gold)
    {
        GoldBank.AddGold(1000);
        while (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0)
        {
            game.Do("press SkillBuyButton");
        }
        GoldBank.AddGold(gold);
        // The wait lets the panel catch up with the new gold, as the first test also waits before
        // its last press.
        game.Do("wait 0.3");
        for (int i = 0; i < count; i++)
        {
            Assert.Equal(string.Empty, game.Do("press UnlockButton"));
        }
    }

    /// <summary>
    /// Passes within 0.5%: for expected 200, an actual of 200.9 passes (ratio 1.0045) and 201.1
    /// fails.
    /// </summary>
    private static void Near(double expected, double actual)
    {
        Assert.InRange(actual / expected, 0.995, 1.005);
    }

    private static int Alive()
    {
        return Arena.GetBoxEnemies().Count(e => e != null && e.IsAlive());
    }

    private static int Tracers()
    {
        return Engine.GetAllObjects().Count(o => o.GetComponent<Tracer>() != null && o.activeInHierarchy);
    }

    // Job: the unlock panel buys abilities in order for gold and shows the next one.
    [Fact]
    public void UnlockPanelBuysInOrderAndShowsTheNext()
    {
        using (var game = new TestGame())
        {
            Assert.StartsWith("no active object", game.Do("show AbilityUnlocks"));
            Unlock(game, 0, 0);
            // Sets the bank to exactly 2099 whatever Unlock left (with 400 left it adds 1699);
            // after the 100-gold unlock 1999 remain, one short of the 2.00K next one.
            GoldBank.AddGold(100 - GoldBank.TotalGold() + 1999);
            Assert.Contains("UnlockCost: 100", game.Do("show AbilityUnlocks"));
            Assert.Equal(string.Empty, game.Do("press UnlockButton"));
            Assert.Equal(1999, GoldBank.TotalGold());
            Assert.Equal(1, ActiveAbilities.GetPurchasedAbilityTotal());
            Assert.Equal(Upgrade.State.Purchased, ((Upgrade)Ab(Type.AutomaticFire)).GetState());
            string panel = game.Do("show AbilityUnlocks");
            Assert.Contains("UnlockCost: 2.00K", panel);
            Assert.Contains("AbilityIconName#2: Spread Shots", panel);
            Assert.DoesNotContain("Punch Through", panel);
            Assert.Contains("AbilityName: Automatic Fire", game.Do("show AbilityBar"));
            Assert.StartsWith("not interactable", game.Do("press UnlockButton"));
            GoldBank.AddGold(1);
            // The bank is now exactly 2000, so the press succeeds and spends it all.
            game.Do("wait 0.3");
            Assert.Equal(string.Empty, game.Do("press UnlockButton"));
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal(Upgrade.State.Purchased, ((Upgrade)Ab(Type.SpreadShots)).GetState());
            Assert.Contains("AbilityIconName#3: Punch Through", game.Do("show AbilityUnlocks"));
        }
    }

    // Job: an ability's button activates it, its bar drains, it recharges and comes back ready.
    [Fact]
    public void ButtonActivatesThenRechargesThenReady()
    {
        using (var game = new TestGame())
        {
            Unlock(game, 1, 100);
            var button = GameHost.FindActive(Row1).GetComponent<UIAbilityButton>();
            game.Do("press " + Row1);
            Assert.Equal(State.Active, Ab(Type.AutomaticFire).GetState());
            Assert.False(button.abilityButton.interactable);
            // 5 s into a 15 s active phase (10 s left per the cooldown text) the bar reads 10/15,
            // about 0.67.
            game.Do("wait 5");
            Assert.InRange(button.abilityScrollbar.size, 0.6f, 0.7f);
            Assert.Contains("AbilityCooldown: 10s", game.Do("show " + Row1));
            // At 15 s the active phase ends and presses are refused.
            game.Do("wait 10");
            Assert.Equal(State.Recharging, Ab(Type.AutomaticFire).GetState());
            Assert.StartsWith("not interactable", game.Do("press " + Row1));
            // 30 s into recharging the bar is about half, which fits a recharge near 60 s; 31 s
            // more makes it Ready.
            game.Do("wait 30");
            Assert.InRange(button.abilityScrollbar.size, 0.45f, 0.55f);
            game.Do("wait 31");
            Assert.Equal(State.Ready, Ab(Type.AutomaticFire).GetState());
            Assert.True(button.abilityButton.interactable);
            Assert.DoesNotContain("AbilityCooldown", game.Do("show " + Row1));
        }
    }

    // Job: "activate all" shows from two bought abilities and activates every ready one.
    [Fact]
    public void ActivateAllShowsFromTwoAndStartsEveryReadyOne()
    {
        using (var game = new TestGame())
        {
            Unlock(game, 1, 2100);
            Assert.StartsWith("no active object", game.Do("press ActivateAllButton"));
            game.Do("press UnlockButton");
            // Started by hand 2 s before activate-all, Automatic Fire still has 13 s left
            // afterwards, so activate-all leaves a running ability alone; unbought Punch Through
            // stays Ready.
            game.Do("press " + Row1);
            game.Do("wait 2");
            Assert.Contains("ActivateAllCaption: Activate All", game.Do("show AbilityBar"));
            Assert.Equal(string.Empty, game.Do("press ActivateAllButton"));
            Assert.Equal(State.Active, Ab(Type.SpreadShots).GetState());
            Assert.Equal(13, Ab(Type.AutomaticFire).GetRemainingSeconds());
            Assert.Equal(State.Ready, Ab(Type.PunchThrough).GetState());
        }
    }

    // Job: automatic fire shoots without clicks, spread adds bullets, pierce hits blocks behind.
    [Fact]
    public void ShootingAbilitiesFireSpreadAndPierce()
    {
        using (var game = new TestGame())
        {
            Unlock(game, 3, 5e4);
            game.AtWave(4);
            game.Do("wait 3");
            game.Do("click 640 300");
            Assert.Equal(1, Tracers());
            // Row1#3 is Punch Through: one click then removes at least four blocks.
            game.Do("press " + Row1 + "#3");
            int alive = Alive();
            game.Do("click 573 167");
            Assert.True(alive - Alive() >= 4);
            game.Do("press " + Row1 + "#2");
            game.Do("click 750 213");
            Assert.Equal(3, Tracers());
            double clicks = Stat("Total Clicks");
            // Automatic Fire counts each shot as a click: over 2 s at, say, 5 bullets per second
            // the counter must rise by 9 to 11.
            game.Do("press " + Row1);
            game.Do("wait 2");
            int rate = Artifacts.GetRapidFireBulletsPerSecond();
            Assert.InRange(Stat("Total Clicks") - clicks, 2 * rate - 1, 2 * rate + 1);
        }
    }

    // Job: gold rush raises coin value; team work raises hero DPS while active; a shift for good.
    [Fact]
    public void GoldRushTeamWorkAndDimensionShift()
    {
        using (var game = new TestGame())
        {
            Unlock(game, 9, 1e13);
            game.Do("wait 3");
            // The same 150-HP kill pays the baseline here and exactly that times the Gold Rush
            // multiplier once Row1#4 is active.
            double rush = Kill(game);
            game.Do("press " + Row1 + "#4");
            game.Do("wait 1");
            Assert.Equal(rush * Artifacts.GetGoldRushMultiplier(), Kill(game));
            // A hero gives nonzero DPS, which Near needs since it divides by the expected value.
            game.Do("press Particle Ball/HeroBuyButton");
            double dps = Heroes.GetDPS();
            game.Do("press " + Row1 + "#5");
            Near(dps * Artifacts.GetTeamWorkDPSMultiplier(), Heroes.GetDPS());
            game.Do("press AbilityRow2/AbilityButton(Clone)#4");
            Near(dps * Artifacts.GetTeamWorkDPSMultiplier() * Artifacts.GetDimensionShiftMultiplier(), Heroes.GetDPS());
            // After 20.5 s both are recharging: Team Work's bonus is gone, the shift's multiplier
            // stays, and one shift is counted.
            game.Do("wait 20.5");
            Assert.Equal(State.Recharging, Ab(Type.TeamWork).GetState());
            Assert.Equal(State.Recharging, Ab(Type.DimensionShift).GetState());
            Near(dps * Artifacts.GetDimensionShiftMultiplier(), Heroes.GetDPS());
            Assert.Equal(1, Stat("Total Dimension Shifts"));
        }
    }

    /// <summary>
    /// Makes the first living block a 150-HP red block so every call pays for the same kill, kills
    /// it, and returns the gold banked within 4 s.
    /// </summary>
    private static double Kill(TestGame game)
    {
        BoxEnemy enemy = Arena.GetBoxEnemies().First(e => e != null && e.IsAlive());
        enemy.SetMaxHP(150, BoxEnemy.RED);
        double gold = GoldBank.TotalGold();
        enemy.ApplyDamage(150);
        game.Do("wait 4");
        return GoldBank.TotalGold() - gold;
    }

    // Job: abilities survive a save and a restart and reset on time warp.
    [Fact]
    public void AbilitiesSurviveRestartAndResetOnTimeWarp()
    {
        using (var game = new TestGame())
        {
            Unlock(game, 9, 1e13);
            game.Do("press Particle Ball/HeroBuyButton");
            game.Do("press ActivateAllButton");
            game.Do("wait 2");
            double dps = Heroes.GetDPS();
            // After pause and restart the abilities, shift count, 13 s left and DPS must be as
            // they were.
            game.Do("pause");
            game.Restart();
            Assert.Contains("ActivateAllCaption", game.Do("show AbilityBar"));
            Assert.Equal(9, ActiveAbilities.GetPurchasedAbilityTotal());
            Assert.Equal(1, ActiveAbilities.GetDimensionShifts());
            Assert.Equal(State.Active, Ab(Type.AutomaticFire).GetState());
            Assert.Equal(13, Ab(Type.AutomaticFire).GetRemainingSeconds());
            Assert.StartsWith("not interactable", game.Do("press " + Row1));
            Near(dps, Heroes.GetDPS());
            // One Time Cube of reward lets the warp proceed; the warp clears bought abilities,
            // shifts and states and empties the ability bar.
            NewGamePlus.AddTimeCubesReward(1);
            game.Do("press WarpButton");
            game.Do("press YesButton");
            game.Do("wait 1");
            Assert.Equal(0, ActiveAbilities.GetPurchasedAbilityTotal());
            Assert.Equal(0, ActiveAbilities.GetDimensionShifts());
            Assert.Equal(State.Ready, Ab(Type.AutomaticFire).GetState());
            Assert.Equal(string.Empty, game.Do("show AbilityBar"));
        }
    }

    // Job: once all are owned the panel turns into the time-warp panel.
    [Fact]
    public void PanelTurnsIntoTimeWarpOnceAllOwned()
    {
        using (var game = new TestGame())
        {
            Unlock(game, 8, 1e13);
            Assert.Contains("AbilityIconName#4: Dimension Shift", game.Do("show AbilityUnlocks"));
            game.Do("press UnlockButton");
            string panel = game.Do("show AbilityUnlocks");
            Assert.Contains("AbilityUnlocksHeader: Time Warp", panel);
            Assert.Contains("WarpReward: Unlocks when you collect some Time Cubes", panel);
            Assert.DoesNotContain("UnlockCost", panel);
            Assert.DoesNotContain("AbilityIconName", panel);
            // Once cubes are waiting, the reward line names their count.
            NewGamePlus.AddTimeCubesReward(3);
            Assert.Contains("WarpReward: Start a new timeline to receive 3 Time Cubes", game.Do("show AbilityUnlocks"));
        }
    }
}
