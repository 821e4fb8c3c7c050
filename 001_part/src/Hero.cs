/*
 * Tracks one hero's level and bought upgrades, and turns them into cached combat stats: DPS,
 * next-purchase DPS, purchase cost, fire rate, projectile count, click damage, collider and
 * splash. SetStats and SetUpgrades must run first, because nearly every method reads
 * infiniteUpgrades and BuyUpgrade writes the stat objects. Subscribed global events, such as gold,
 * buy mode, abilities and artifacts, recompute the caches and raise onHeroChanged.
 * RecalculateMaxPurchaseCount sizes the pending purchase, and LevelUpCost, GetNextDPS and
 * BuyUpgrade all read that size. ApplyDamage fires on a rate-of-fire timer and spreads damage over
 * arena enemies by weapon type. ToJson and FromJson persist the level and the upgrade count.
 */
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class Hero
{
    public class HeroChangedEvent : UnityEvent
    {
    }

    public string name;
    public HeroWeapons.Weapon weapon;
    public double baseDamage;
    public int baseCostLevel;
    public ObscuredInt curLevel;

    private int baseCost = 45;
    public float baseRateOfFire = 1f;
    public ObscuredInt baseProjectileCount = 1;
    public double baseCollider = 5;
    public double baseSpash = 0.15;
    public KeyCode quickBuyKey = KeyCode.A;

    /// <summary>
    /// Time.time at which ApplyDamage may fire again; starting at 0 lets the first call fire at
    /// once.
    /// </summary>
    private float nextFireTime = 0;
    /// <summary>
    /// Count of upgrades bought, which is also the index of the next upgrade in infiniteUpgrades.
    /// </summary>
    private int curPurchasedUpgrades;
    private InfiniteUpgrades infiniteUpgrades;
    private BoxEnemy targetBoxEnemy;
    /// <summary>
    /// Spread rifle targets kept between shots; dead or null entries are pruned at the start of
    /// each shot.
    /// </summary>
    private System.Collections.Generic.List<BoxEnemy> targetEnemies = new System.Collections.Generic.List<BoxEnemy>();
    /// <summary>
    /// Rocket splash victims, captured when the rocket target is picked and reused until that
    /// target dies.
    /// </summary>
    private System.Collections.Generic.List<BoxEnemy> splashEnemies = new System.Collections.Generic.List<BoxEnemy>();
    private double calculatedDPS;
    private double calculatedNextDPS;
    private double calculatedLevelUpCost;
    private float calculatedRateOfFire;
    private int calculatedProjectileCount;
    private double calculatedExtraClickDamagePercent;
    private int numTimesFired;
    private double calculatedColliderMod;
    private double calculatedSplash;

    /// <summary>
    /// Preview flags set by RecalculateMaxPurchaseCount when the pending purchase ends exactly on
    /// the level that unlocks the next upgrade.
    /// </summary>
    private bool upgradeNext;
    private bool promotionNext;
    private bool trainingNext;
    private bool specOpsNext;
    /// <summary>
    /// Levels the next BuyUpgrade adds; set to 0 while an unlocked upgrade waits to be bought.
    /// </summary>
    private int maxPurchaseLevelCount = 1;
    /// <summary>
    /// Upgrades included in the next BuyUpgrade, priced in the same total as the levels.
    /// </summary>
    private int maxPurchaseUpgradeCount;

    private Stats.Stat statTotalPromotions;
    private Stats.Stat statTotalUpgrades;
    private Stats.Stat statMaxSpecOps;

    public HeroChangedEvent onHeroChanged = new HeroChangedEvent();
    public HeroChangedEvent onUnitedFrontAdded = new HeroChangedEvent();
    public HeroChangedEvent onHeroPromoted = new HeroChangedEvent();
    public HeroChangedEvent onHeroUpgraded = new HeroChangedEvent();
    public HeroChangedEvent onHeroTrained = new HeroChangedEvent();
    public HeroChangedEvent onHeroSpecOps = new HeroChangedEvent();

    /// <summary>
    /// Ten fixed slots filled from index 0, so the damage loop in ApplyDamage can stop at the first
    /// null.
    /// </summary>
    private BoxEnemy[] flakTargetedEnemies = new BoxEnemy[10];

    public Hero()
    {
    }

    public Upgrade GetUpgrade(int upgradeIndex)
    {
        // The index counts from the very first upgrade, across all ranks.
        return infiniteUpgrades.GetUpgrade(upgradeIndex);
    }

    public Upgrade[] GetBaseUpgrades()
    {
        return infiniteUpgrades.GetUpgradesForSpecOps(0);
    }

    public Upgrade[] GetCurrentUpgrades()
    {
        return infiniteUpgrades.GetUpgradesForSpecOps(GetSpecOpsLevel(GetRank()));
    }

    public void SetStats(Stats stats)
    {
        this.statTotalPromotions = stats.GetStat("Total Promotions");
        this.statTotalUpgrades = stats.GetStat("Total Upgrades");
        this.statMaxSpecOps = stats.GetStat("Max Spec Ops");
    }

    public void SetUpgrades(Upgrade[] upgrades)
    {
        // GetUpgradeCostForLevel is handed over so InfiniteUpgrades prices upgrades with this
        // hero's cost curve.
        this.infiniteUpgrades = new InfiniteUpgrades(upgrades, GetUpgradeCostForLevel);
        ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.TeamWork).onActivated.AddListener(OnDoubleDPSActivated);
        ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.TeamWork).onRecharging.AddListener(OnDoubleDPSDeactivated);
        ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.DimensionShift).onActivated.AddListener(OnDimensionShift);
        Heroes.onUnitedFrontChanged.AddListener(OnUnitedFrontChanged);
        Achievements.onAchievementUnlocked.AddListener(OnAchievementUnlocked);
        UIButtonBuyMultiple.onBuyMultipleChanged.AddListener(OnBuyMultipleChanged);
        GoldBank.onGoldChanged.AddListener(OnGoldChanged);
        Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
        NewGamePlus.onTimeCubesChanged.AddListener(OnTimeCubesChanged);
        // Primes every cache, since no event has fired yet; maxPurchaseLevelCount stays at its
        // initial 1 until gold or buy mode changes.
        RecalculateDPS();
        RecalculateRateOfFire();
        RecalculateProjectileCount();
        RecalculateLevelUpCost();
        RecalculateExtraClickDamagePercent();
        RecalculateColliderMod();
        RecalculateSplash();
    }

    private void OnGoldChanged()
    {
        int prevLevelCount = maxPurchaseLevelCount;
        int prevUpgradeCount = maxPurchaseUpgradeCount;
        // Only a change in purchase size recomputes cost and DPS and notifies listeners, so gold
        // ticks that change nothing skip the refresh.
        RecalculateMaxPurchaseCount();
        if (prevLevelCount != maxPurchaseLevelCount || prevUpgradeCount != maxPurchaseUpgradeCount)
        {
            RecalculateLevelUpCost();
            RecalculateDPS();
            onHeroChanged.Invoke();
        }
    }

    public int GetMaxPurchaseCount()
    {
        return maxPurchaseLevelCount;
    }

    private void RecalculateMaxPurchaseCount()
    {
        // An unlocked but unbought upgrade blocks level purchases: the purchase becomes exactly
        // that one upgrade and no levels.
        if (UpgradeAvailable())
        {
            upgradeNext = false;
            promotionNext = false;
            trainingNext = false;
            specOpsNext = false;
            maxPurchaseLevelCount = 0;
            maxPurchaseUpgradeCount = 1;
            return;
        }

        maxPurchaseLevelCount = 1;
        maxPurchaseUpgradeCount = 0;
        int levelUpUntilUpgrade = GetLevelUpsUntilUpgrade();
        int count = 1;
        // count caps how many levels are simulated; Max uses 1000 levels and a 90000 sentinel, so
        // the preview flags below stay false in that mode.
        switch (UIButtonBuyMultiple.GetBuyMode())
        {
            case UIButtonBuyMultiple.BuyMode.Single:
                count = 1;
                break;
            case UIButtonBuyMultiple.BuyMode.Upgrade:
                count = levelUpUntilUpgrade;
                break;
            case UIButtonBuyMultiple.BuyMode.Promotion:
                count = GetLevelUpsUntilPromotion();
                levelUpUntilUpgrade = count;
                break;
            case UIButtonBuyMultiple.BuyMode.Max:
                count = 1000;
                levelUpUntilUpgrade = 90000;
                break;
        }
        if (count > 1)
        {
            int rank = GetRank();
            double levelUpCost = GetLevelUpCostForLevel(curLevel, rank);
            // Simulates levels curLevel+1 to curLevel+count-1 on top of the first level's price,
            // adding any upgrade unlocked by a level before that level and raising rank for
            // promotions so later levels use the new price. It stops at the first unaffordable
            // step. Example: Upgrade mode, level 7, next upgrade at 10: count is 3, levels 8 and 9
            // are checked, and if all are affordable the count reaches 3.
            for (int i = 1; i < count; i++)
            {
                Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + maxPurchaseUpgradeCount);
                if (upgrade.levelRequired <= curLevel + i)
                {
                    levelUpCost += upgrade.cost;
                    if (GoldBank.CanAfford(levelUpCost))
                    {
                        maxPurchaseUpgradeCount++;
                        if (upgrade.IncreasesRank())
                        {
                            rank++;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                levelUpCost += GetLevelUpCostForLevel(curLevel + i, rank);
                if (GoldBank.CanAfford(levelUpCost))
                {
                    maxPurchaseLevelCount++;
                }
                else
                {
                    break;
                }
            }
        }

        upgradeNext = false;
        promotionNext = false;
        trainingNext = false;
        specOpsNext = false;
        // Continuing the example, three levels equal levelUpUntilUpgrade, so the flags describe
        // the upgrade reached at level 10: a plain upgrade or one of the three rank-changing
        // kinds.
        if (maxPurchaseLevelCount == levelUpUntilUpgrade)
        {
            Upgrade nextUpgrade = GetUpgrade(curPurchasedUpgrades + maxPurchaseUpgradeCount);
            promotionNext = nextUpgrade.mods.ContainsKey(Upgrade.Mod.Promotion);
            trainingNext = nextUpgrade.mods.ContainsKey(Upgrade.Mod.Training);
            specOpsNext = nextUpgrade.mods.ContainsKey(Upgrade.Mod.SpecOps);
            upgradeNext = !(promotionNext || trainingNext || specOpsNext);
        }
    }

    private int GetLevelUpsUntilUpgrade()
    {
        // Positive only while the next upgrade is still locked; RecalculateMaxPurchaseCount
        // returns before calling this otherwise.
        return GetUpgrade(curPurchasedUpgrades).levelRequired - curLevel;
    }

    private int GetLevelUpsUntilPromotion()
    {
        // Looks at most 10 upgrades ahead for a rank raise; if none is found it returns 100
        // levels.
        for (int i = 0; i < 10; i++)
        {
            Upgrade nextUpgrade = GetUpgrade(curPurchasedUpgrades + i);
            if (nextUpgrade.IncreasesRank())
            {
                return nextUpgrade.levelRequired - curLevel;
            }
        }
        return 100;
    }

    private void OnBuyMultipleChanged()
    {
        // Purchase size must be recomputed first, because both cost and next DPS read it.
        RecalculateMaxPurchaseCount();
        RecalculateLevelUpCost();
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private void OnDoubleDPSActivated()
    {
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private void OnDoubleDPSDeactivated()
    {
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            RecalculateDPS();
            onHeroChanged.Invoke();
        }
    }

    private void OnDimensionShift()
    {
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private void OnUnitedFrontChanged()
    {
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private void OnAchievementUnlocked(Achievements.Achievement achievement)
    {
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private void OnArtifactChanged()
    {
        double prevDPS = GetDPS();
        RecalculateDPS();
        // Listeners are notified only when DPS actually moves.
        if (prevDPS != GetDPS())
        {
            onHeroChanged.Invoke();
        }
    }

    private void OnTimeCubesChanged()
    {
        RecalculateDPS();
        onHeroChanged.Invoke();
    }

    private double GetCostLevelMultiplier(int costLevel, int specOpsLevel)
    {
        // Cost levels 0 and 1 are fixed at 45 and 90. From 2 on, the value grows by 9.5 to the
        // power 0.77 per level from 720: level 2 gives 720, level 3 about 4075.
        if (costLevel == 0)
        {
            return 45d;
        }
        if (costLevel == 1)
        {
            return 90d;
        }

        double multiplier = System.Math.Pow(9.5d, (costLevel - 2) * 0.77d) * 720d;
        return multiplier;
    }

    public double LevelUpCost()
    {
        return calculatedLevelUpCost;
    }

    private void RecalculateLevelUpCost()
    {
        // Total of the pending purchase: first the queued upgrade costs, then each level, with
        // rank stepped up as simulated levels pass upgrade requirements. With
        // maxPurchaseLevelCount 0 this is just the upgrade price.
        calculatedLevelUpCost = 0d;
        for (int i = 0; i < maxPurchaseUpgradeCount; i++)
        {
            calculatedLevelUpCost += GetUpgrade(curPurchasedUpgrades + i).cost;
        }

        Upgrade nextUpgrade = GetUpgrade(curPurchasedUpgrades);
        int rank = GetRank();
        int purchasedUpgrades = 0;
        for (int i = 0; i < maxPurchaseLevelCount; i++)
        {
            int level = curLevel + i;
            if (nextUpgrade.levelRequired <= level)
            {
                if (nextUpgrade.IncreasesRank())
                {
                    rank++;
                }
                purchasedUpgrades++;
                nextUpgrade = GetUpgrade(curPurchasedUpgrades + purchasedUpgrades);
            }

            calculatedLevelUpCost += GetLevelUpCostForLevel(level, rank);
        }
    }

    public double GetUpgradeCostForLevel(int level, int rank)
    {
        // Each rank shifts the cost level by 5. Upgrades use costLevel+2 and an exponent 10 lower:
        // with baseCostLevel 0, rank 1 and level 10, this gives 720 × 1.08^0 = 720.
        int costLevel = baseCostLevel + (rank - 1) * 5;
        int prestigedLevel = GetLevelsSincePromotion(level, rank);
        double multiplier = GetCostLevelMultiplier(costLevel + 2, GetSpecOpsLevel(rank));
        return System.Math.Floor(multiplier * System.Math.Pow(1.08d, prestigedLevel - 10));
    }

    public double GetLevelUpCostForLevel(int level, int rank)
    {
        // Example: baseCostLevel 0, rank 1, level 10 gives 45 × 1.08^10 = 97.15, floored to 97.
        int costLevel = baseCostLevel + (rank - 1) * 5;
        int prestigedLevel = GetLevelsSincePromotion(level, rank);
        double multiplier = GetCostLevelMultiplier(costLevel, GetSpecOpsLevel(rank));
        return System.Math.Floor(multiplier * System.Math.Pow(1.08d, prestigedLevel));
    }

    public double GetDPS()
    {
        return calculatedDPS;
    }

    public double GetNextDPS()
    {
        return calculatedNextDPS;
    }

    private void RecalculateDPS()
    {
        calculatedDPS = GetDPSForLevel(curLevel, curPurchasedUpgrades);
        // Preview of DPS after the pending purchase, read through GetNextDPS.
        calculatedNextDPS = GetDPSForLevel(curLevel + maxPurchaseLevelCount, curPurchasedUpgrades + maxPurchaseUpgradeCount);
    }

    private double GetDPSForLevel(int level, int purchasedUpgrades)
    {
        double newDPS = baseDamage;
        double extraDamage = 0;

        // Rank comes from the purchased count passed in, so the preview DPS uses the rank it would
        // reach.
        int rank = GetRank(purchasedUpgrades);
        newDPS *= infiniteUpgrades.GetBaseRankDPSMultiplier(rank);
        // Above rank 1, only levels since the last promotion scale damage, and a flat tenfold base
        // bonus is added after the level scaling but before the multipliers. Example: base 2, rank
        // multiplier 3, rank 2, level 105 gives 6 × 5 + 60 = 90.
        if (rank > 1)
        {
            level = GetLevelsSincePromotion(level, rank);
            extraDamage = newDPS * 10d;
        }

        newDPS *= level;
        double multiplier = 1;
        int specOpsLevel = GetSpecOpsLevel(rank);
        Upgrade[] upgrades = infiniteUpgrades.GetUpgradesForSpecOps(specOpsLevel);
        // Stops at the first upgrade whose upgradeId exceeds purchasedUpgrades, so it relies on
        // the array being ordered by id. A Promotion, Training or SpecOps entry resets the
        // product, so ×2, ×2, Promotion, ×3 yields 3.
        foreach (Upgrade upgrade in upgrades)
        {
            if (upgrade.upgradeId > purchasedUpgrades)
            {
                break;
            }

            if (upgrade.mods.ContainsKey(Upgrade.Mod.HeroDPS))
            {
                multiplier *= upgrade.mods[Upgrade.Mod.HeroDPS];
            }
            else
            {
                if (upgrade.mods.ContainsKey(Upgrade.Mod.Promotion))
                {
                    multiplier = 1;
                }
                else if (upgrade.mods.ContainsKey(Upgrade.Mod.Training))
                {
                    multiplier = 1;
                }
                else if (upgrade.mods.ContainsKey(Upgrade.Mod.SpecOps))
                {
                    multiplier = 1;
                }
            }
        }

        if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.TeamWork))
        {
            multiplier *= Artifacts.GetTeamWorkDPSMultiplier();
        }

        newDPS += extraDamage;
        // Global multipliers from abilities, other heroes, achievements, time cubes and artifacts
        // are all applied together here.
        newDPS *= multiplier * ActiveAbilities.GetDimensionShiftMultiplier() * Heroes.GetUnitedFrontMultiplier() *
            Achievements.GetDPSMultiplier() * NewGamePlus.GetTimeCubeDPSMultiplier() * Artifacts.GetTeamDPSMultiplier();
        // A weapon-specific artifact multiplier comes last, and the result is floored.
        switch (weapon.weaponType)
        {
            case HeroWeapons.WeaponType.Pistol:
                newDPS *= Artifacts.GetPistolMultiplier();
                break;
            case HeroWeapons.WeaponType.FlakCannon:
                newDPS *= Artifacts.GetFlakMultiplier();
                break;
            case HeroWeapons.WeaponType.SpreadRifle:
                newDPS *= Artifacts.GetSpreadMultiplier();
                break;
            case HeroWeapons.WeaponType.RocketLauncher:
                newDPS *= Artifacts.GetRocketMultiplier();
                break;
            case HeroWeapons.WeaponType.ParticleBall:
                newDPS *= Artifacts.GetParticleMultiplier();
                break;
        }

        return System.Math.Floor(newDPS);
    }

    private int GetLevelsSincePromotion(int level, int rank)
    {
        // Each rank above 1 offsets 100 levels, clamped at 0: level 250 at rank 3 gives 50, and
        // level 150 at rank 3 gives 0.
        return Mathf.Max(level - ((rank - 1) * 100), 0);
    }

    public float GetRateOfFire()
    {
        return calculatedRateOfFire;
    }

    private void RecalculateRateOfFire()
    {
        calculatedRateOfFire = baseRateOfFire;
        // Replays every bought upgrade from index 0. A rank-changing upgrade resets to base and
        // FireRate multiplies, so only FireRate upgrades since the last reset compound; an upgrade
        // with both resets first.
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Promotion))
            {
                calculatedRateOfFire = baseRateOfFire;
            }
            else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Training))
            {
                calculatedRateOfFire = baseRateOfFire;
            }
            else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.SpecOps))
            {
                calculatedRateOfFire = baseRateOfFire;
            }
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.FireRate))
            {
                calculatedRateOfFire *= (float)GetUpgrade(i).mods[Upgrade.Mod.FireRate];
            }
        }
    }

    public int GetProjectileCount()
    {
        return calculatedProjectileCount;
    }

    private void RecalculateProjectileCount()
    {
        calculatedProjectileCount = (int)baseProjectileCount;
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Promotion))
            {
                calculatedProjectileCount = (int)baseProjectileCount;
            }
            else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Training))
            {
                calculatedProjectileCount = (int)baseProjectileCount;
            }
            else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.SpecOps))
            {
                calculatedProjectileCount = (int)baseProjectileCount;
            }
            // Unlike fire rate, a Projectiles value replaces the count, so the last such upgrade
            // bought wins.
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Projectiles))
            {
                calculatedProjectileCount = (int)GetUpgrade(i).mods[Upgrade.Mod.Projectiles];
            }
        }
    }

    private double GetColliderMod()
    {
        // The artifact factor is applied on each read, not cached.
        return calculatedColliderMod * Artifacts.GetParticleColliderMultiplier();
    }

    private void RecalculateColliderMod()
    {
        calculatedColliderMod = baseCollider;
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Promotion))
            {
                calculatedColliderMod = baseCollider;
            }
            else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Training))
            {
                calculatedColliderMod = baseCollider;
            }
            else if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.SpecOps))
            {
                calculatedColliderMod = baseCollider;
            }
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.Collider))
            {
                // The collider value is cast to int, dropping any fraction.
                calculatedColliderMod = (int)GetUpgrade(i).mods[Upgrade.Mod.Collider];
            }
        }
    }

    private double GetSplash()
    {
        return calculatedSplash;
    }

    private void RecalculateSplash()
    {
        calculatedSplash = baseSpash;

        // Splash upgrades apply only to the rocket launcher; other weapons keep the base value.
        if (weapon.weaponType != HeroWeapons.WeaponType.RocketLauncher)
        {
            return;
        }

        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            Upgrade upgrade = GetUpgrade(i);
            // Resets on IncreasesRank rather than on the three mod keys used by the other
            // recalculations.
            if (upgrade.IncreasesRank())
            {
                calculatedSplash = baseSpash;
            }

            if (upgrade.mods.ContainsKey(Upgrade.Mod.Splash))
            {
                calculatedSplash = upgrade.mods[Upgrade.Mod.Splash];
            }
        }
    }

    public void ApplyDamage()
    {
        // A hero at level 0 never fires.
        if (curLevel == 0)
        {
            return;
        }

        if (Time.time < nextFireTime)
        {
            return;
        }
        // Damage per shot is DPS times the shot interval, so sustained damage matches DPS: rate 2
        // gives 0.5 s and half the DPS per shot.
        float fireTime = 1f / GetRateOfFire();
        nextFireTime = Time.time + fireTime;

        numTimesFired++;
        double dps = GetDPS() * fireTime;

        // numTimesFired counts shots for every weapon, but only the particle ball uses it: every
        // fifth shot is multiplied by the collider mod, and the counter restarts.
        if (weapon.weaponType == HeroWeapons.WeaponType.ParticleBall && numTimesFired >= 5)
        {
            dps *= GetColliderMod();
            numTimesFired = 0;
        }

        if (weapon.weaponType == HeroWeapons.WeaponType.FlakCannon)
        {
            // Damage is split by projectile count, not by hits, so with 4 projectiles, 100 damage
            // and 2 enemies each hit deals 25 and the other 50 is not dealt.
            double damagePerEnemy = dps / GetProjectileCount();
            // Clears last shot's target marks before choosing new ones.
            for (int i = 0; i < flakTargetedEnemies.Length; i++)
            {
                if (flakTargetedEnemies[i] != null)
                {
                    flakTargetedEnemies[i].RemoveTargedted(HeroWeapons.WeaponType.FlakCannon);
                    flakTargetedEnemies[i] = null;
                }
            }

            System.Collections.Generic.List<int> randomBoxEnemyIndices = new System.Collections.Generic.List<int>();
            for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
            {
                randomBoxEnemyIndices.Add(i);
            }

            // Randomly drops indices until at most one distinct enemy remains per projectile.
            while (randomBoxEnemyIndices.Count > GetProjectileCount())
            {
                randomBoxEnemyIndices.RemoveAt(Random.Range(0, randomBoxEnemyIndices.Count));
            }

            // With the artifact, random indices (repeats allowed) fill every projectile, so the
            // full damage lands even on few enemies.
            if (Artifacts.FlakNeverMisses())
            {
                if (Arena.GetBoxEnemies().Count > 0)
                {
                    while (randomBoxEnemyIndices.Count < GetProjectileCount())
                    {
                        randomBoxEnemyIndices.Add(Random.Range(0, Arena.GetBoxEnemies().Count));
                    }
                }
            }

            for (int i = 0; i < randomBoxEnemyIndices.Count; i++)
            {
                flakTargetedEnemies[i] = Arena.GetBoxEnemies()[randomBoxEnemyIndices[i]];
                flakTargetedEnemies[i].AddTargedted(HeroWeapons.WeaponType.FlakCannon);
            }

            for (int i = 0; i < flakTargetedEnemies.Length; i++)
            {
                if (flakTargetedEnemies[i] == null)
                {
                    break;
                }
                flakTargetedEnemies[i].ApplyDamage(damagePerEnemy);
                flakTargetedEnemies[i].FlashOutline(weapon.color);
            }
        }
        else if (weapon.weaponType == HeroWeapons.WeaponType.SpreadRifle)
        {
            double damagePerEnemy = dps / GetProjectileCount();
            for (int i = 0; i < targetEnemies.Count; i++)
            {
                // Removes in place and steps i back so the entry shifted into slot i is not
                // skipped.
                if (targetEnemies[i] == null || !targetEnemies[i].IsAlive())
                {
                    targetEnemies.RemoveAt(i);
                    i--;
                }
            }

            int targetLoops = 0;
            int maxEnemies = Mathf.Min(GetProjectileCount(), Arena.GetBoxEnemies().Count);

            // Each pass allows enemies whose shared targetCount is at most targetLoops, so the
            // least-targeted enemies are taken first. The loop ends because maxEnemies never
            // exceeds the enemy count and every count is eventually allowed.
            while (targetEnemies.Count < maxEnemies)
            {
                for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
                {
                    BoxEnemy boxEnemy = Arena.GetBoxEnemies()[i];
                    if (targetEnemies.Contains(boxEnemy))
                    {
                        continue;
                    }

                    if (boxEnemy.targetCount <= targetLoops)
                    {
                        targetEnemies.Add(boxEnemy);
                        boxEnemy.AddTargedted(HeroWeapons.WeaponType.SpreadRifle);
                        boxEnemy.targetCount++;
                        if (targetEnemies.Count >= maxEnemies)
                        {
                            break;
                        }
                    }
                }
                targetLoops++;
            }
            if (Artifacts.SpreadNeverMisses())
            {
                if (Arena.GetBoxEnemies().Count > 0)
                {
                    // Padding entries are random and may repeat, and they are neither marked
                    // targeted nor counted in targetCount.
                    while (targetEnemies.Count < GetProjectileCount())
                    {
                        BoxEnemy boxEnemy = Arena.GetBoxEnemies()[Random.Range(0, Arena.GetBoxEnemies().Count)];
                        targetEnemies.Add(boxEnemy);
                    }
                }
            }
            for (int i = 0; i < targetEnemies.Count; i++)
            {
                targetEnemies[i].ApplyDamage(damagePerEnemy);
                targetEnemies[i].Outline(weapon.color);
            }
        }
        else if (weapon.weaponType == HeroWeapons.WeaponType.RocketLauncher)
        {
            // The rocket keeps one target until it dies, and the splash list is rebuilt only then.
            if (targetBoxEnemy != null && !targetBoxEnemy.IsAlive())
            {
                targetBoxEnemy = null;
                splashEnemies.Clear();
            }

            if (targetBoxEnemy == null && Arena.GetBoxEnemies().Count > 0)
            {
                int targetLoops = 0;
                splashEnemies.Clear();
                // Same least-targeted selection as the spread rifle, but it picks one enemy.
                while (targetBoxEnemy == null)
                {
                    for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
                    {
                        BoxEnemy boxEnemy = Arena.GetBoxEnemies()[i];
                        if (boxEnemy.targetCount <= targetLoops)
                        {
                            targetBoxEnemy = boxEnemy;
                            targetBoxEnemy.AddTargedted(HeroWeapons.WeaponType.RocketLauncher);
                            targetBoxEnemy.targetCount++;
                            for (int j = 0; j < Arena.GetBoxEnemies().Count; j++)
                            {
                                BoxEnemy splashEnemy = Arena.GetBoxEnemies()[j];
                                if (splashEnemy == boxEnemy)
                                {
                                    continue;
                                }

                                // Squared distance is compared directly with the artifact value.
                                if (Vector3.SqrMagnitude(boxEnemy.transform.localPosition - splashEnemy.transform.localPosition) < Artifacts.GetRocketSpashDistance())
                                {
                                    splashEnemies.Add(splashEnemy);
                                }
                            }
                            break;
                        }
                    }
                    targetLoops++;
                }
            }

            if (targetBoxEnemy != null)
            {
                targetBoxEnemy.ApplyDamage(dps);
                targetBoxEnemy.Outline(weapon.color);
                foreach (BoxEnemy boxEnemy in splashEnemies)
                {
                    // Each neighbour takes the splash fraction of the shot: with 0.15 splash, 15
                    // percent.
                    boxEnemy.ApplyDamage(dps * GetSplash());
                    boxEnemy.FlashOutline(weapon.color);
                }
            }
        }
        else
        {
            // Pistol and particle ball use the same single-target selection without splash.
            if (targetBoxEnemy != null && !targetBoxEnemy.IsAlive())
            {
                targetBoxEnemy = null;
            }

            if (targetBoxEnemy == null && Arena.GetBoxEnemies().Count > 0)
            {
                int targetLoops = 0;
                while (targetBoxEnemy == null)
                {
                    for (int i = 0; i < Arena.GetBoxEnemies().Count; i++)
                    {
                        BoxEnemy boxEnemy = Arena.GetBoxEnemies()[i];
                        if (boxEnemy.targetCount <= targetLoops)
                        {
                            targetBoxEnemy = boxEnemy;
                            targetBoxEnemy.AddTargedted(weapon.weaponType);
                            targetBoxEnemy.targetCount++;
                            break;
                        }
                    }
                    targetLoops++;
                }
            }

            if (targetBoxEnemy != null)
            {
                targetBoxEnemy.ApplyDamage(dps);
                targetBoxEnemy.Outline(weapon.color);
            }
        }
    }

    public void BuyUpgrade()
    {
        double levelUpCost = LevelUpCost();
        // The whole cached total must be affordable, or nothing is bought.
        if (!GoldBank.CanAfford(levelUpCost))
        {
            return;
        }

        curLevel += maxPurchaseLevelCount;
        if (maxPurchaseUpgradeCount > 0)
        {
            for (int i = 0; i < maxPurchaseUpgradeCount; i++)
            {
                Upgrade upgrade = GetUpgrade(curPurchasedUpgrades + i);
                upgrade.Purchase();
                if (upgrade.IncreasesRank())
                {
                    statTotalPromotions.value++;
                }
                else
                {
                    statTotalUpgrades.value++;
                }
            }

            // The count advances before the events below, so GetRank in the SpecOps branch reads
            // the new rank.
            curPurchasedUpgrades += maxPurchaseUpgradeCount;

            // Raises one event per bought upgrade, in purchase order.
            for (int p = curPurchasedUpgrades - maxPurchaseUpgradeCount; p < curPurchasedUpgrades; p++)
            {
                Upgrade purchasedUpgrade = GetUpgrade(p);
                if (purchasedUpgrade.mods.ContainsKey(Upgrade.Mod.Promotion))
                {
                    onHeroPromoted.Invoke();
                }
                else if (purchasedUpgrade.mods.ContainsKey(Upgrade.Mod.Training))
                {
                    onHeroTrained.Invoke();
                }
                else if (purchasedUpgrade.mods.ContainsKey(Upgrade.Mod.SpecOps))
                {
                    int specOpsLevel = GetSpecOpsLevel(GetRank());
                    if (specOpsLevel > statMaxSpecOps.value)
                    {
                        statMaxSpecOps.value = specOpsLevel;
                    }
                    onHeroSpecOps.Invoke();
                }
                else
                {
                    if (purchasedUpgrade.mods.ContainsKey(Upgrade.Mod.UnitedFront))
                    {
                        onUnitedFrontAdded.Invoke();
                    }
                    onHeroUpgraded.Invoke();
                }
            }
        }

        // If the new level already meets the next requirement, that upgrade is unlocked for
        // purchase right away.
        if (UpgradeAvailable())
        {
            GetUpgrade(curPurchasedUpgrades).MakeAvailableForPurchase();
        }

        // Gold is removed only after the state change; every cache is then rebuilt in the same
        // order as FromJson.
        GoldBank.RemoveGold(levelUpCost);
        RecalculateDPS();
        RecalculateLevelUpCost();
        RecalculateRateOfFire();
        RecalculateProjectileCount();
        RecalculateExtraClickDamagePercent();
        RecalculateColliderMod();
        RecalculateSplash();
        onHeroChanged.Invoke();
    }

    public float GetRateOfFireProgress()
    {
        if (curLevel == 0)
        {
            return 0f;
        }
        float fireTime = 1f / GetRateOfFire();
        // Goes from 0 right after a shot to 1 when ready: with rate 2 and 0.1 s left, 1 - 0.2 =
        // 0.8.
        return 1f - Mathf.Clamp01((nextFireTime - Time.time) / fireTime);
    }

    public bool UpgradeAvailable()
    {
        if (curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
        {
            return true;
        }
        return false;
    }

    public bool UpgradeNext()
    {
        return upgradeNext;
    }

    public bool PromotionAvailable()
    {
        // The *Available checks read the current state, while the *Next getters read the purchase
        // preview.
        if (curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
        {
            return GetUpgrade(curPurchasedUpgrades).mods.ContainsKey(Upgrade.Mod.Promotion);
        }
        return false;
    }

    public bool PromotionNext()
    {
        return promotionNext;
    }

    public bool TrainingAvailable()
    {
        if (curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
        {
            return GetUpgrade(curPurchasedUpgrades).mods.ContainsKey(Upgrade.Mod.Training);
        }
        return false;
    }

    public bool TrainingNext()
    {
        return trainingNext;
    }

    public bool SpecOpsAvailable()
    {
        if (curLevel >= GetUpgrade(curPurchasedUpgrades).levelRequired)
        {
            return GetUpgrade(curPurchasedUpgrades).mods.ContainsKey(Upgrade.Mod.SpecOps);
        }
        return false;
    }

    public bool SpecOpsNext()
    {
        return specOpsNext;
    }

    public Upgrade GetNextUpgrade()
    {
        return GetUpgrade(curPurchasedUpgrades);
    }

    public int GetRank()
    {
        return GetRank(curPurchasedUpgrades);
    }

    private int GetRank(int purchasedUpgrades)
    {
        return infiniteUpgrades.GetRank(purchasedUpgrades);
    }

    public double GetExtraClickDamagePercent()
    {
        return calculatedExtraClickDamagePercent;
    }

    private void RecalculateExtraClickDamagePercent()
    {
        calculatedExtraClickDamagePercent = 0d;
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            if (GetUpgrade(i).mods.ContainsKey(Upgrade.Mod.ClickDamage))
            {
                calculatedExtraClickDamagePercent += GetUpgrade(i).mods[Upgrade.Mod.ClickDamage];
            }
        }
    }

    public int GetSpecOpsLevel(int rank)
    {
        return InfiniteUpgrades.GetSpecOpsLevelFromRank(rank);
    }

    public void DoTimeWarp()
    {
        // Resets only the two counters; the cached stats keep their values here.
        curLevel = 0;
        curPurchasedUpgrades = 0;
    }

    public JSONObject ToJson()
    {
        JSONObject data = new JSONObject();
        // Only level and upgrade count are saved; everything else is rebuilt from them on load.
        data.AddField("curLevel", (int)curLevel);
        data.AddField("curPurchasedUpgrades", curPurchasedUpgrades);
        return data;
    }

    public void FromJson(JSONObject json)
    {
        curLevel = (int)json["curLevel"].n;
        curPurchasedUpgrades = (int)json["curPurchasedUpgrades"].n;
        // Replays Purchase on each upgrade already bought so their state matches the saved count.
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            GetUpgrade(i).Purchase();
        }

        if (UpgradeAvailable())
        {
            GetUpgrade(curPurchasedUpgrades).MakeAvailableForPurchase();
        }

        RecalculateDPS();
        RecalculateLevelUpCost();
        RecalculateRateOfFire();
        RecalculateProjectileCount();
        RecalculateExtraClickDamagePercent();
        RecalculateColliderMod();
        RecalculateSplash();
        onHeroChanged.Invoke();
    }
}
