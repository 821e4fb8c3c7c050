using UnityEngine;

/// <summary>
/// The player's skills, the click pistol first, and the click damage and critical strikes built
/// from them. Create it after GoldBank and UIButtonBuyMultiple, and before SaveLoad.
/// </summary>
public class Skills : MonoBehaviour
{
    private const double BASE_CRITICAL_CHANCE = 0.05;
    private const double BASE_CRITICAL_MULTIPLIER = 2;

    public Skill[] skills;

    private static Skills instance;

    void Awake()
    {
        instance = this;
        skills = new Skill[]
        {
            new Skill("Click Pistol", 1, 5, new Upgrade[]
            {
                Heroes.NewUpgrade(10, "Hair Trigger", "Damage x2", Upgrade.Mod.ClickDamage, 2),
                Heroes.NewUpgrade(25, "Laser Sight", "Critical chance +5%", Upgrade.Mod.CriticalChance, 0.05),
                Heroes.NewUpgrade(50, "Hot Rounds", "Damage x2", Upgrade.Mod.ClickDamage, 2),
                Heroes.NewUpgrade(75, "Weak Spots", "Critical damage +1x", Upgrade.Mod.CriticalDamage, 1),
                Heroes.NewUpgrade(100, "Pulse Coil", "Damage x3", Upgrade.Mod.ClickDamage, 3),
                Heroes.NewUpgrade(150, "Heavy Slugs", "Damage x2", Upgrade.Mod.ClickDamage, 2),
                Heroes.NewUpgrade(200, "Smart Scope", "Critical chance +5%", Upgrade.Mod.CriticalChance, 0.05),
                Heroes.NewUpgrade(250, "Twin Coil", "Damage x3", Upgrade.Mod.ClickDamage, 3),
                Heroes.NewUpgrade(300, "Armour Piercing", "Critical damage +1x", Upgrade.Mod.CriticalDamage, 1),
                Heroes.NewUpgrade(400, "Plasma Rounds", "Damage x4", Upgrade.Mod.ClickDamage, 4),
                Heroes.NewUpgrade(500, "Fusion Core", "Damage x4", Upgrade.Mod.ClickDamage, 4),
                Heroes.NewUpgrade(600, "Masterwork", "Damage x5", Upgrade.Mod.ClickDamage, 5)
            })
        };
        foreach (Skill skill in skills)
        {
            skill.SetListeners();
        }
    }

    public static Skill GetClickPistolSkill()
    {
        return instance.skills[0];
    }

    /// <summary>
    /// The pistol's damage raised by the heroes' extra click damage percent, plus the achievements'
    /// bullet damage, then times the artifacts' click damage, Overcharge while it is active, and
    /// the critical multiplier on a critical.
    /// </summary>
    public static double GetClickDamage(bool isCritical)
    {
        double damage = GetClickPistolSkill().GetDamage() * (1 + Heroes.GetExtraClickDamagePercent() / 100d) + Achievements.GetAdditionalClickDamage();
        damage *= Artifacts.GetClickDamageMultiplier();
        if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.Overcharge))
        {
            damage *= Artifacts.GetAdditionalOverchargedMultiplier();
        }
        if (isCritical)
        {
            damage *= GetCriticalMultiplier();
        }
        return damage;
    }

    public static bool GetIsCritical()
    {
        return Random.value < GetCriticalChance();
    }

    /// <summary>
    /// A fraction: 0.05 is a 5% chance. Augmented Aim multiplies it while active.
    /// </summary>
    public static double GetCriticalChance()
    {
        double chance = BASE_CRITICAL_CHANCE + GetClickPistolSkill().GetPurchasedMods(Upgrade.Mod.CriticalChance) + Artifacts.GetAdditionalCriticalChance();
        if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.AugmentedAim))
        {
            chance *= Artifacts.GetAdditionalAugmentedAim();
        }
        return chance;
    }

    /// <summary>
    /// Explosive Shot multiplies it while active.
    /// </summary>
    public static double GetCriticalMultiplier()
    {
        double multiplier = BASE_CRITICAL_MULTIPLIER + GetClickPistolSkill().GetPurchasedMods(Upgrade.Mod.CriticalDamage) + Artifacts.GetAdditionalCriticalMultiplier();
        if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.ExplosiveShot))
        {
            multiplier *= Artifacts.GetExplosiveShotsMultiplier();
        }
        return multiplier;
    }

    public static void DoTimeWarp()
    {
        foreach (Skill skill in instance.skills)
        {
            skill.DoTimeWarp();
        }
    }

    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (Skill skill in skills)
        {
            json.Add(skill.ToJson());
        }
        return json;
    }

    public void FromJson(JSONObject json)
    {
        for (int i = 0; i < json.Count; i++)
        {
            skills[i].FromJson(json[i]);
        }
    }
}
