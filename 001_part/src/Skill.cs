using UnityEngine.Events;

/// <summary>
/// A skill the player levels with gold, with a fixed list of upgrades. A due upgrade blocks
/// levelling until it is bought, and once the last upgrade is bought the skill is maxed.
/// </summary>
public class Skill
{
    public class SkillChangedEvent : UnityEvent
    {
    }

    public string name;
    public Upgrade[] upgrades;
    public SkillChangedEvent onSkillChanged = new SkillChangedEvent();
    public int curLevel;
    /// <summary>
    /// Count of upgrades bought, in order. It is also the index of the next upgrade to buy.
    /// </summary>
    public int curPurchasedUpgrades;

    private double baseDamage;
    private double baseCost;
    /// <summary>
    /// Levels the current buy mode will purchase in one click, recalculated when gold or the
    /// buy mode changes.
    /// </summary>
    private int maxPurchaseCount = 1;

    /// <summary>
    /// Each upgrade costs five times the price of the level it unlocks at.
    /// </summary>
    public Skill(string name, double baseDamage, double baseCost, Upgrade[] upgrades)
    {
        this.name = name;
        this.baseDamage = baseDamage;
        this.baseCost = baseCost;
        this.upgrades = upgrades;
        foreach (Upgrade upgrade in upgrades)
        {
            upgrade.cost = GetLevelUpCostForLevel(upgrade.levelRequired) * 5;
        }
    }

    /// <summary>
    /// Needs GoldBank and UIButtonBuyMultiple to have woken.
    /// </summary>
    public void SetListeners()
    {
        GoldBank.onGoldChanged.AddListener(OnPurchaseCountChanged);
        UIButtonBuyMultiple.onBuyMultipleChanged.AddListener(OnPurchaseCountChanged);
    }

    private void OnPurchaseCountChanged()
    {
        int prevCount = maxPurchaseCount;
        RecalculateMaxPurchaseCount();
        if (prevCount != maxPurchaseCount)
        {
            onSkillChanged.Invoke();
        }
    }

    /// <summary>
    /// Grows 8% per level: 5 at level 0 with a base cost of 5.
    /// </summary>
    private double GetLevelUpCostForLevel(int level)
    {
        return System.Math.Floor(baseCost * System.Math.Pow(1.08d, level));
    }

    /// <summary>
    /// The base damage once more per level, times the ClickDamage mods of the bought upgrades.
    /// </summary>
    private double GetDamageForLevel(int level, int purchasedUpgrades)
    {
        double damage = baseDamage * (level + 1);
        for (int i = 0; i < purchasedUpgrades; i++)
        {
            if (upgrades[i].mods.ContainsKey(Upgrade.Mod.ClickDamage))
            {
                damage *= upgrades[i].mods[Upgrade.Mod.ClickDamage];
            }
        }
        return damage;
    }

    public double GetDamage()
    {
        return GetDamageForLevel(curLevel, curPurchasedUpgrades);
    }

    public double GetNextDamage()
    {
        if (UpgradeAvailable())
        {
            return GetDamageForLevel(curLevel, curPurchasedUpgrades + 1);
        }
        return GetDamageForLevel(curLevel + maxPurchaseCount, curPurchasedUpgrades);
    }

    /// <summary>
    /// Sum of one mod over the bought upgrades.
    /// </summary>
    public double GetPurchasedMods(Upgrade.Mod mod)
    {
        double total = 0;
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            if (upgrades[i].mods.ContainsKey(mod))
            {
                total += upgrades[i].mods[mod];
            }
        }
        return total;
    }

    public Upgrade GetNextUpgrade()
    {
        return curPurchasedUpgrades < upgrades.Length ? upgrades[curPurchasedUpgrades] : null;
    }

    public bool UpgradeAvailable()
    {
        return GetNextUpgrade() != null && curLevel >= GetNextUpgrade().levelRequired;
    }

    /// <summary>
    /// True when the planned levels end where the next upgrade becomes due.
    /// </summary>
    public bool UpgradeNext()
    {
        return GetNextUpgrade() != null && curLevel + maxPurchaseCount == GetNextUpgrade().levelRequired;
    }

    public int GetMaxPurchaseCount()
    {
        return maxPurchaseCount;
    }

    /// <summary>
    /// One level, or with the other buy modes as many affordable levels as lie before the next
    /// upgrade (the skill has no promotions, so Promotion buys like Upgrade).
    /// </summary>
    private void RecalculateMaxPurchaseCount()
    {
        maxPurchaseCount = 1;
        if (UpgradeAvailable() || GetNextUpgrade() == null || UIButtonBuyMultiple.GetBuyMode() == UIButtonBuyMultiple.BuyMode.Single)
        {
            return;
        }

        int levelsUntilUpgrade = GetNextUpgrade().levelRequired - curLevel;
        double cost = GetLevelUpCostForLevel(curLevel);
        while (maxPurchaseCount < levelsUntilUpgrade)
        {
            cost += GetLevelUpCostForLevel(curLevel + maxPurchaseCount);
            if (!GoldBank.CanAfford(cost))
            {
                break;
            }
            maxPurchaseCount++;
        }
    }

    /// <summary>
    /// The price of the planned purchase: the due upgrade, or the planned levels.
    /// </summary>
    public double UpgradeCost()
    {
        if (UpgradeAvailable())
        {
            return GetNextUpgrade().cost;
        }

        double cost = 0;
        for (int i = 0; i < maxPurchaseCount; i++)
        {
            cost += GetLevelUpCostForLevel(curLevel + i);
        }
        return cost;
    }

    public void BuyUpgrade()
    {
        double cost = UpgradeCost();
        if (!GoldBank.CanAfford(cost))
        {
            return;
        }

        if (UpgradeAvailable())
        {
            upgrades[curPurchasedUpgrades].Purchase();
            curPurchasedUpgrades++;
        }
        else
        {
            curLevel += maxPurchaseCount;
        }

        if (UpgradeAvailable())
        {
            GetNextUpgrade().MakeAvailableForPurchase();
        }

        // The gold event rebuilds the purchase count.
        GoldBank.RemoveGold(cost);
        onSkillChanged.Invoke();
    }

    public void DoTimeWarp()
    {
        curLevel = 0;
        curPurchasedUpgrades = 0;
    }

    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        json.AddField("curLevel", curLevel);
        json.AddField("curPurchasedUpgrades", curPurchasedUpgrades);
        return json;
    }

    public void FromJson(JSONObject json)
    {
        curLevel = (int)json["curLevel"].n;
        curPurchasedUpgrades = (int)json["curPurchasedUpgrades"].n;
        for (int i = 0; i < curPurchasedUpgrades; i++)
        {
            upgrades[i].Purchase();
        }

        if (UpgradeAvailable())
        {
            GetNextUpgrade().MakeAvailableForPurchase();
        }

        RecalculateMaxPurchaseCount();
        onSkillChanged.Invoke();
    }
}
