/*
 * Drives the click pistol skill and the heroes through their shop rows with host commands and
 * checks levels, costs, gold, damage, upgrades, promotions, buy modes, persistence across restarts
 * and team-wide modifiers. Tests mix UI presses with direct reads of Skills, Heroes, GoldBank and
 * Stats to confirm that display and state agree. Helpers find the first hero, recompute level
 * costs, deposit gold and read one displayed value.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class HeroesTests
{
    /// <summary>
    /// These paths address the buy button of the Pulse Pistol hero row and its caption and cost
    /// children.
    /// </summary>
    private const string PulseBuy = "press Pulse Pistol/HeroBuyButton";
    private const string PulseCaption = "Pulse Pistol/HeroBuyButton/HeroBuyCaption";
    private const string PulseCost = "Pulse Pistol/HeroBuyButton/HeroBuyValue";

    // Job: the pistol's row buys a level when gold allows, and its upgrades become buyable at their levels.
    // Hovering the row and an upgrade icon shows the next level's damage and the upgrade's cost.
    [Fact]
    public void PistolRowBuysLevelsAndUnlocksUpgradesAtTheirLevels()
    {
        using (var game = new TestGame())
        {
            Skill pistol = Skills.GetClickPistolSkill();
            Assert.Equal("not interactable: SkillBuyButton", game.Do("press SkillBuyButton"));
            // Entering the row and an upgrade icon simulates hovering, which brings up the hint
            // panels read just below.
            game.Do("enter SkillRow(Clone)");
            game.Do("enter SkillUpgrades/UpgradeIcon(Clone)");
            string hints = game.Do("show SkillRow(Clone)");
            // The hint text holds a literal backslash-n before the damage, while the real newline
            // in the next assert ends the cost line, so 50 matches only as the whole value.
            Assert.Contains("SkillHints/SkillHintNextDamage: \\n2", hints);
            Assert.Contains("UpgradeIconHint/UpgradeIconCost: 50\n", hints);
            Assert.Contains("UpgradeIconHint/UpgradeIconDescription: Damage x2", hints);
            game.Do("exit SkillRow(Clone)");
            game.Do("exit SkillUpgrades/UpgradeIcon(Clone)");
            Assert.DoesNotContain("Hint", game.Do("show SkillRow(Clone)"));
            game.EarnGold(5);
            double gold = GoldBank.TotalGold();
            // The cost is read from the screen rather than assumed, so the gold check works
            // whatever the first level costs.
            double cost = double.Parse(Shown(game, "SkillBuyValue"));
            game.Do("press SkillBuyButton");
            Assert.Equal(1, pistol.curLevel);
            Assert.Equal(gold - cost, GoldBank.TotalGold());
            Assert.Equal("DMG 2", Shown(game, "SkillDamage"));
            Assert.Equal("2", Shown(game, "ClickDamage"));

            // Tops the bank up to 111: the nine level-ups from 1 to 10 are expected to cost 62,
            // leaving 49, one short of the 50 upgrade, so the button turns non-interactable until
            // AddGold adds 1 and the bank ends at 0.
            AddGold(game, 62 + 49 - GoldBank.TotalGold());
            for (int i = 0; i < 8; i++)
            {
                game.Do("press SkillBuyButton");
            }
            // After eight presses the pistol is at level 9, one level short of the upgrade.
            Assert.Equal(Upgrade.State.Disabled, pistol.upgrades[0].GetState());
            game.Do("press SkillBuyButton");
            Assert.Equal(10, pistol.curLevel);
            Assert.Equal(Upgrade.State.AvailableForPurchase, pistol.upgrades[0].GetState());
            // At level 10 the skill's button offers the upgrade's cost instead of another level.
            Assert.Equal("50", Shown(game, "SkillBuyValue"));
            Assert.Equal("not interactable: SkillBuyButton", game.Do("press SkillBuyButton"));
            AddGold(game, 1);
            game.Do("press SkillBuyButton");
            // This press buys the upgrade, so the level stays at 10.
            Assert.Equal(10, pistol.curLevel);
            Assert.True(pistol.upgrades[0].IsPurchased());
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal("DMG 22", Shown(game, "SkillDamage"));
        }
    }

    // Job: a hero's row hires and levels it, and a hired hero damages enemies on its own at its DPS.
    [Fact]
    public void HeroRowHiresAndLevelsAHeroThatDamagesEnemiesAtItsDPS()
    {
        using (var game = new TestGame())
        {
            Hero hero = Pulse();
            // 45 hires the hero and 48 buys level 2, leaving exactly 0.
            AddGold(game, 45 + 48);
            Assert.Equal("HIRE", Shown(game, PulseCaption));
            Assert.Equal("45", Shown(game, PulseCost));
            game.Do(PulseBuy);
            Assert.Equal("LVL 1", Shown(game, "Pulse Pistol/HeroLevel"));
            Assert.Equal("LVL UP", Shown(game, PulseCaption));
            Assert.Equal("48", Shown(game, PulseCost));
            game.Do(PulseBuy);
            Assert.Equal(2, (int)hero.curLevel);
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal("DPS 8", Shown(game, "Pulse Pistol/HeroDPS"));
            Assert.Equal(8, Heroes.GetDPS());

            // The wait lets enemies spawn so there is something to damage.
            game.Do("wait 3");
            Assert.NotEmpty(Arena.GetBoxEnemies());
            foreach (BoxEnemy enemy in Arena.GetBoxEnemies())
            {
                // Raising every enemy's HP to 1000 keeps them alive through the measured window,
                // so the arena HP drops only by damage dealt.
                enemy.SetMaxHP(1000, enemy.enemyType);
            }
            double hp = Arena.RemainingArenaHP();
            game.Do("wait 3");
            Assert.InRange(GameHost.FindActive("Pulse Pistol/HeroRateOfFire").GetComponent<UnityEngine.UI.Scrollbar>().size, 0.01f, 1f);
            // 8 DPS over 3 seconds is 24, and the range 20 to 28 leaves half a second of slack on
            // either side for tick timing.
            Assert.InRange(hp - Arena.RemainingArenaHP(), 8 * 2.5, 8 * 3.5);
        }
    }

    // Job: an upgrade reached by level becomes available and, bought, changes DPS as its mods say.
    [Fact]
    public void HeroUpgradeReachedByLevelIsBoughtAndDoublesDPS()
    {
        using (var game = new TestGame())
        {
            Hero hero = Pulse();
            // Gold for levels 1 to 10 plus 720 for the upgrade, so the bank ends at exactly 0.
            AddGold(game, LevelCosts(0, 10) + 720);
            for (int i = 0; i < 10; i++)
            {
                // Checked before each press, so the upgrade stays disabled at levels 0 through 9.
                Assert.Equal(Upgrade.State.Disabled, hero.GetUpgrade(0).GetState());
                game.Do(PulseBuy);
            }
            Assert.Equal(Upgrade.State.AvailableForPurchase, hero.GetUpgrade(0).GetState());
            Assert.Equal("UPGRADE", Shown(game, PulseCaption));
            Assert.Equal("720", Shown(game, PulseCost));
            // The upgrade list shows "Quick Draw" only once it is bought.
            Assert.DoesNotContain("Quick Draw", game.Do("show Pulse Pistol/HeroUpgrades"));
            double dps = hero.GetDPS();
            game.Do(PulseBuy);
            Assert.Contains("Quick Draw", game.Do("show Pulse Pistol/HeroUpgrades"));
            Assert.Equal(10, (int)hero.curLevel);
            Assert.True(hero.GetUpgrade(0).IsPurchased());
            Assert.Equal(0, GoldBank.TotalGold());
            Assert.Equal(2 * dps, hero.GetDPS());
            Assert.Equal("DPS " + 2 * dps, Shown(game, "Pulse Pistol/HeroDPS"));
        }
    }

    // Job: level 100 needs a promotion that raises the rank.
    [Fact]
    public void Level100NeedsAPromotionThatRaisesTheRank()
    {
        using (var game = new TestGame())
        {
            Hero hero = Pulse();
            AddGold(game, 1e7);
            // 104 presses end at level 100 because a press at an upgrade's level buys the upgrade
            // instead, as at level 10 above; at 100 the button then offers the promotion.
            for (int i = 0; i < 104; i++)
            {
                game.Do(PulseBuy);
            }
            Assert.Equal(100, (int)hero.curLevel);
            Assert.Equal(1, hero.GetRank());
            Assert.True(hero.PromotionAvailable());
            Assert.Equal("PROMOTE", Shown(game, PulseCaption));
            // Promotion raises the rank and counts a Total Promotions stat without adding a level;
            // only the next press goes on to level 101.
            game.Do(PulseBuy);
            Assert.Equal(100, (int)hero.curLevel);
            Assert.Equal(2, hero.GetRank());
            Assert.Equal(1, Object.FindObjectOfType<Stats>().GetStat("Total Promotions").value);
            game.Do(PulseBuy);
            Assert.Equal(101, (int)hero.curLevel);
        }
    }

    // Job: the buy modes x1 / xU / xP / Max change how many levels one press buys and the cost shown.
    [Fact]
    public void BuyModesChangeLevelsPerPressAndCostShown()
    {
        using (var game = new TestGame())
        {
            Hero hero = Pulse();
            AddGold(game, 1e7);
            Assert.Equal("x1", Shown(game, "BuyMultipleLabel"));
            Assert.Equal("45", Shown(game, PulseCost));
            // Each press of BuyMultiple steps the mode x1, xU, xP, Max and back to x1; in xU from
            // level 0 one press buys the 10 levels up to the first upgrade, costing the sum
            // LevelCosts gives.
            game.Do("press BuyMultiple");
            Assert.Equal("xU", Shown(game, "BuyMultipleLabel"));
            Assert.Equal("x10", Shown(game, PulseCaption));
            Assert.Equal(ClickerUtils.FormatValue(LevelCosts(0, 10)), Shown(game, PulseCost));
            Assert.Equal("x10", Shown(game, "SkillBuyCaption"));
            game.Do(PulseBuy);
            Assert.Equal(10, (int)hero.curLevel);
            Assert.Equal(1e7 - LevelCosts(0, 10), GoldBank.TotalGold());

            game.Do("press BuyMultiple");
            // This press buys the upgrade pending at level 10, so the level stays 10 and xP then
            // offers the 90 levels up to 100.
            game.Do(PulseBuy);
            Assert.Equal("xP", Shown(game, "BuyMultipleLabel"));
            Assert.Equal("x90", Shown(game, PulseCaption));
            game.Do("press BuyMultiple");
            Assert.Equal("Max", Shown(game, "BuyMultipleLabel"));
            string caption = Shown(game, PulseCaption);
            // The Max caption is "x" followed by a count, so dropping the first character leaves
            // the number of levels.
            int count = int.Parse(caption.Substring(1));
            // A count above 90 means Max reaches past level 100, and the rank of 2 checked below
            // shows that it includes the promotion.
            Assert.True(count > 90, caption);
            double gold = GoldBank.TotalGold();
            // In Max mode LevelUpCost is read as the price of the whole batch, which the gold
            // check after the press confirms.
            double cost = hero.LevelUpCost();
            game.Do(PulseBuy);
            Assert.Equal(10 + count, (int)hero.curLevel);
            Assert.Equal(2, hero.GetRank());
            Assert.Equal(gold - cost, GoldBank.TotalGold());

            game.Do("press BuyMultiple");
            Assert.Equal("x1", Shown(game, "BuyMultipleLabel"));
            Assert.Equal("LVL UP", Shown(game, PulseCaption));
        }
    }

    // Job: heroes and the pistol survive a save and a restart, and reset on time warp.
    [Fact]
    public void HeroesAndPistolSurviveRestartAndResetOnTimeWarp()
    {
        using (var game = new TestGame())
        {
            // Enough for two pistol levels and for the 45 hire plus 48 level-up of Pulse.
            AddGold(game, 5 + 5 + 45 + 48);
            game.Do("press SkillBuyButton");
            game.Do("press SkillBuyButton");
            game.Do(PulseBuy);
            game.Do(PulseBuy);
            game.Do("quit");
            game.Restart();
            Assert.Equal(2, Skills.GetClickPistolSkill().curLevel);
            Assert.Equal(2, (int)Pulse().curLevel);
            Assert.Equal("LVL 2", Shown(game, "SkillLevel"));
            Assert.Equal("DPS 8", Shown(game, "Pulse Pistol/HeroDPS"));

            // Calls the time warp directly; the wait lets the reset reach the UI before it is
            // read.
            Object.FindObjectOfType<NewGamePlus>().DoTimeWarp();
            game.Do("wait 0.1");
            Assert.Equal(0, Skills.GetClickPistolSkill().curLevel);
            Assert.Equal(0, Object.FindObjectOfType<Heroes>().GetTotalPurchasedHeroes());
            Assert.Equal("HIRE", Shown(game, PulseCaption));
            Assert.Equal("LVL 0", Shown(game, "SkillLevel"));
            // Restarting after the warp checks that the reset was saved as well as shown.
            game.Restart();
            Assert.Equal(0, Heroes.GetDPS());
            Assert.Equal("DMG 1", Shown(game, "SkillDamage"));
        }
    }

    // Rules: a hero's bought click-damage percent raises the pistol's damage; criticals multiply it by the pistol's critical mods.
    [Fact]
    public void ClickDamageAndCriticalsComposeBoughtUpgrades()
    {
        using (var game = new TestGame())
        {
            Hero pulse = Pulse();
            Skill pistol = Skills.GetClickPistolSkill();
            AddGold(game, 1e7);
            // One press sets xU, so each press below buys up to the next upgrade level or buys the
            // upgrade waiting there.
            game.Do("press BuyMultiple");
            // The baseline multiplier, taken before any pistol critical upgrade is bought.
            double multiplier = Skills.GetCriticalMultiplier();
            for (int i = 0; i < 8; i++)
            {
                game.Do("press SkillBuyButton");
                game.Do(PulseBuy);
            }
            Assert.True(pulse.GetUpgrade(3).IsPurchased());
            // Click-damage mods are percents, so the pistol's damage is scaled by 1 + percent /
            // 100; the last argument compares to 9 decimal places.
            Assert.Equal(pistol.GetDamage() * (1 + pulse.GetUpgrade(3).mods[Upgrade.Mod.ClickDamage] / 100), Skills.GetClickDamage(false), 9);
            Assert.True(Skills.GetCriticalMultiplier() > multiplier);
            // Critical-damage mods are added to the base multiplier, not multiplied into it.
            Assert.Equal(multiplier + pistol.GetPurchasedMods(Upgrade.Mod.CriticalDamage), Skills.GetCriticalMultiplier(), 9);
            Assert.Equal(Skills.GetClickDamage(false) * Skills.GetCriticalMultiplier(), Skills.GetClickDamage(true), 9);
        }
    }

    // Rules: bought gold find and united front multiply the team's gold find and each hero's DPS; the team's DPS is the sum.
    [Fact]
    public void TeamTotalsAndTeamWideUpgradesApply()
    {
        using (var game = new TestGame())
        {
            Heroes heroes = Object.FindObjectOfType<Heroes>();
            // The heroes list runs Pulse, Flak Cannon, Spread Rifle, the three rows pressed below.
            Hero pulse = heroes.heroes[0];
            AddGold(game, 1e8);
            game.Do("press BuyMultiple");
            game.Do(PulseBuy);
            for (int i = 0; i < 8; i++)
            {
                game.Do("press Flak Cannon/HeroBuyButton");
            }
            // With only Flak Cannon's fourth upgrade bought, the team's gold find equals that
            // upgrade's mod alone.
            Assert.Equal(heroes.heroes[1].GetUpgrade(3).mods[Upgrade.Mod.GoldFind], Heroes.GetGoldFindMultiplier(), 9);
            for (int i = 0; i < 7; i++)
            {
                game.Do("press Spread Rifle/HeroBuyButton");
            }
            // Pulse's DPS is sampled just before the press that buys Spread Rifle's united front
            // upgrade.
            double dps = pulse.GetDPS();
            game.Do("press Spread Rifle/HeroBuyButton");
            double unitedFront = heroes.heroes[2].GetUpgrade(3).mods[Upgrade.Mod.UnitedFront];
            Assert.True(unitedFront > 1);
            // Pulse's new DPS must lie between one below the exact product and the exact product.
            Assert.InRange(pulse.GetDPS(), dps * unitedFront - 1, dps * unitedFront);
            // Only these three heroes are hired, so their DPS values make up the whole team total.
            Assert.Equal(pulse.GetDPS() + heroes.heroes[1].GetDPS() + heroes.heroes[2].GetDPS(), Heroes.GetDPS());
        }
    }

    /// <summary>
    /// Looked up in the live scene on each call, so it returns the current object after a Restart.
    /// </summary>
    private static Hero Pulse()
    {
        return Object.FindObjectOfType<Heroes>().heroes[0];
    }

    /// <summary>
    /// Sums floor(45 × 1.08^level) over levels from to to − 1; level 0 gives 45 and level 1 gives
    /// floor(48.6) = 48, the hire and level-up costs the tests expect.
    /// </summary>
    private static double LevelCosts(int from, int to)
    {
        double total = 0;
        for (int level = from; level < to; level++)
        {
            total += Math.Floor(45 * Math.Pow(1.08, level));
        }
        return total;
    }

    private static void AddGold(TestGame game, double gold)
    {
        // Gold goes straight into the bank; the wait lets buttons and costs refresh before the
        // next press.
        GoldBank.AddGold(gold);
        game.Do("wait 0.3");
    }

    private static string Shown(TestGame game, string name)
    {
        // Keeps the first line of the show output and returns the text after its first ": ", so
        // "SkillDamage: DMG 2" gives "DMG 2".
        string line = game.Do("show " + name).Split('\n')[0];
        return line.Substring(line.IndexOf(": ") + 2);
    }
}
