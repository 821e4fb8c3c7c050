using System.Collections.Generic;

/// <summary>
/// A hero's endless upgrade list. Every rank spans 100 levels: the base upgrades again, moved up by
/// 100 levels per rank, then one rank-raising upgrade at the rank's last level. A spec-ops cycle
/// is five ranks: two promotions, two trainings, then spec ops. Upgrades are made on first use
/// and kept, so an index always returns the same object.
/// </summary>
public class InfiniteUpgrades
{
    private const int LEVELS_PER_RANK = 100;
    private const int RANKS_PER_SPEC_OPS = 5;

    private Upgrade[] baseUpgrades;
    private System.Func<int, int, double> getUpgradeCost;
    private List<Upgrade> upgrades = new List<Upgrade>();

    public InfiniteUpgrades(Upgrade[] baseUpgrades, System.Func<int, int, double> getUpgradeCost)
    {
        this.baseUpgrades = baseUpgrades;
        this.getUpgradeCost = getUpgradeCost;
    }

    private int GetUpgradesPerRank()
    {
        return baseUpgrades.Length + 1;
    }

    public Upgrade GetUpgrade(int index)
    {
        while (upgrades.Count <= index)
        {
            upgrades.Add(CreateUpgrade(upgrades.Count));
        }
        return upgrades[index];
    }

    /// <summary>
    /// Priced at its level and at the rank in force when it is bought.
    /// </summary>
    private Upgrade CreateUpgrade(int index)
    {
        int rank = GetRank(index);
        int slot = index % GetUpgradesPerRank();
        Upgrade upgrade;
        if (slot < baseUpgrades.Length)
        {
            Upgrade baseUpgrade = baseUpgrades[slot];
            upgrade = new Upgrade(baseUpgrade.levelRequired + (rank - 1) * LEVELS_PER_RANK, baseUpgrade.shortName, baseUpgrade.description, baseUpgrade.sprite, baseUpgrade.mods);
        }
        else
        {
            // Ranks 1 and 2 of a cycle end in a promotion, 3 and 4 in training, 5 in spec ops.
            int rankInCycle = (rank - 1) % RANKS_PER_SPEC_OPS;
            Upgrade.Mod mod = rankInCycle < 2 ? Upgrade.Mod.Promotion : rankInCycle < 4 ? Upgrade.Mod.Training : Upgrade.Mod.SpecOps;
            string shortName = mod == Upgrade.Mod.Promotion ? "Promotion" : mod == Upgrade.Mod.Training ? "Training" : "Spec Ops";
            upgrade = new Upgrade(rank * LEVELS_PER_RANK, shortName, "Rank " + (rank + 1) + ": much higher DPS", null, new Upgrade.Mods { { mod, 1 } });
        }

        upgrade.upgradeId = index + 1;
        upgrade.cost = getUpgradeCost(upgrade.levelRequired, rank);
        return upgrade;
    }

    /// <summary>
    /// 1 plus the rank-raising upgrades among the first purchasedUpgrades, one closing each rank.
    /// </summary>
    public int GetRank(int purchasedUpgrades)
    {
        return 1 + purchasedUpgrades / GetUpgradesPerRank();
    }

    /// <summary>
    /// Each rank multiplies the base damage by 1000.
    /// </summary>
    public double GetBaseRankDPSMultiplier(int rank)
    {
        return System.Math.Pow(1000d, rank - 1);
    }

    public Upgrade[] GetUpgradesForSpecOps(int specOpsLevel)
    {
        Upgrade[] cycleUpgrades = new Upgrade[RANKS_PER_SPEC_OPS * GetUpgradesPerRank()];
        for (int i = 0; i < cycleUpgrades.Length; i++)
        {
            cycleUpgrades[i] = GetUpgrade(specOpsLevel * cycleUpgrades.Length + i);
        }
        return cycleUpgrades;
    }

    public static int GetSpecOpsLevelFromRank(int rank)
    {
        return (rank - 1) / RANKS_PER_SPEC_OPS;
    }
}
