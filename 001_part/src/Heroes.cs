/*
 * Builds the five heroes, links each to its weapon and its row of base upgrades, and has every
 * hero apply its damage each frame. The team-wide values come from adding or multiplying across
 * heroes: DPS and extra click damage are summed over heroes, and gold find and United Front are
 * products over bought upgrades. The United Front product is cached and recomputed only when one
 * is bought or a save loads, while gold find is recomputed on each call. Both events are static
 * but recreated in each Awake, so listeners must subscribe after it, and a scene reload drops the
 * old ones.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The hero team: one hero per weapon, set up in Awake. Create it after Stats, Achievements,
/// Artifacts, Arena, ActiveAbilities, GoldBank, NewGamePlus and UIButtonBuyMultiple, whose events
/// Hero.SetUpgrades listens to, and before SaveLoad, whose Awake loads the heroes.
/// </summary>
public class Heroes : MonoBehaviour
{
    public class HeroesEvent : UnityEvent
    {
    }

    /// <summary>
    /// Replaced in Awake, so a reference taken before Awake ran goes stale.
    /// </summary>
    public static HeroesEvent onHeroesChanged;
    public static HeroesEvent onUnitedFrontChanged;

    public Stats stats;
    public HeroWeapons heroWeapons;
    public Hero[] heroes;

    private static Heroes instance;
    /// <summary>
    /// Product of every bought United Front upgrade; 1 until one is bought.
    /// </summary>
    private double unitedFrontMultiplier = 1;

    void Awake()
    {
        instance = this;
        onHeroesChanged = new HeroesEvent();
        onUnitedFrontChanged = new HeroesEvent();

        // Hero i is paired with baseUpgrades[i] by the loop below, so both arrays must keep the
        // same order and length.
        heroes = new Hero[]
        {
            NewHero("Pulse Pistol", HeroWeapons.WeaponType.Pistol, 4, 0, 2f, 1),
            NewHero("Flak Cannon", HeroWeapons.WeaponType.FlakCannon, 8, 1, 1f, 4),
            NewHero("Spread Rifle", HeroWeapons.WeaponType.SpreadRifle, 50, 2, 1.5f, 3),
            NewHero("Rocket Launcher", HeroWeapons.WeaponType.RocketLauncher, 250, 3, 0.5f, 1),
            NewHero("Particle Ball", HeroWeapons.WeaponType.ParticleBall, 1200, 4, 1f, 1)
        };
        // One rank's upgrades, at levels 10 to 75 into the rank.
        Upgrade[][] baseUpgrades = new Upgrade[][]
        {
            new Upgrade[]
            {
                NewUpgrade(10, "Hollow Points", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(25, "Quick Draw", "Fire rate x1.5", Upgrade.Mod.FireRate, 1.5),
                NewUpgrade(50, "Steady Aim", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(75, "Sharpshooter", "Click damage +10%", Upgrade.Mod.ClickDamage, 10)
            },
            new Upgrade[]
            {
                NewUpgrade(10, "Heavy Shells", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(25, "Cluster Shells", "6 projectiles", Upgrade.Mod.Projectiles, 6),
                NewUpgrade(50, "Autoloader", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(75, "Salvage", "Team gold find x1.1", Upgrade.Mod.GoldFind, 1.1)
            },
            new Upgrade[]
            {
                NewUpgrade(10, "Long Barrel", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(25, "Wide Choke", "5 projectiles", Upgrade.Mod.Projectiles, 5),
                NewUpgrade(50, "Rifled Bore", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(75, "United Front", "Team DPS x1.1", Upgrade.Mod.UnitedFront, 1.1)
            },
            new Upgrade[]
            {
                NewUpgrade(10, "Warheads", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(25, "Big Blast", "Splash damage 30%", Upgrade.Mod.Splash, 0.3),
                NewUpgrade(50, "Guidance", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(75, "Spotter", "Click damage +10%", Upgrade.Mod.ClickDamage, 10)
            },
            new Upgrade[]
            {
                NewUpgrade(10, "Charged Core", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(25, "Dense Core", "Every 5th shot x10", Upgrade.Mod.Collider, 10),
                NewUpgrade(50, "Overclock", "DPS x2", Upgrade.Mod.HeroDPS, 2),
                NewUpgrade(75, "United Front", "Team DPS x1.1", Upgrade.Mod.UnitedFront, 1.1)
            }
        };

        for (int i = 0; i < heroes.Length; i++)
        {
            // Each hero's changes are forwarded as the team event, and a United Front purchase
            // triggers the recount.
            heroes[i].SetStats(stats);
            heroes[i].SetUpgrades(baseUpgrades[i]);
            heroes[i].onHeroChanged.AddListener(OnHeroChanged);
            heroes[i].onUnitedFrontAdded.AddListener(OnUnitedFrontAdded);
        }
    }

    private Hero NewHero(string name, HeroWeapons.WeaponType weaponType, double baseDamage, int baseCostLevel, float baseRateOfFire, int baseProjectileCount)
    {
        Hero hero = new Hero();
        hero.name = name;
        hero.weapon = heroWeapons.GetWeapon(weaponType);
        hero.baseDamage = baseDamage;
        hero.baseCostLevel = baseCostLevel;
        hero.baseRateOfFire = baseRateOfFire;
        hero.baseProjectileCount = baseProjectileCount;
        return hero;
    }

    /// <summary>
    /// An upgrade with one mod and no sprite; Skills uses it too.
    /// </summary>
    public static Upgrade NewUpgrade(int levelRequired, string shortName, string description, Upgrade.Mod mod, double value)
    {
        // Uses a collection initializer, so the Mods holds exactly one entry.
        return new Upgrade(levelRequired, shortName, description, null, new Upgrade.Mods { { mod, value } });
    }

    void Update()
    {
        foreach (Hero hero in heroes)
        {
            hero.ApplyDamage();
        }
    }

    private void OnHeroChanged()
    {
        onHeroesChanged.Invoke();
    }

    private void OnUnitedFrontAdded()
    {
        unitedFrontMultiplier = GetPurchasedModProduct(Upgrade.Mod.UnitedFront);
        onUnitedFrontChanged.Invoke();
    }

    /// <summary>
    /// Upgrades are bought in order, so the bought ones are those before the first unbought one.
    /// </summary>
    private static double GetPurchasedModProduct(Upgrade.Mod mod)
    {
        double product = 1;
        foreach (Hero hero in instance.heroes)
        {
            // The loop ends at the first upgrade not bought. With nothing bought the product stays
            // 1. If both United Front upgrades at 1.1 are bought, the product is 1.21.
            for (int i = 0; hero.GetUpgrade(i).IsPurchased(); i++)
            {
                if (hero.GetUpgrade(i).mods.ContainsKey(mod))
                {
                    product *= hero.GetUpgrade(i).mods[mod];
                }
            }
        }
        return product;
    }

    /// <summary>
    /// The idle reward reads this while the save loads, before anything has told the heroes of the
    /// loaded stats, so the heroes first recount their DPS as they do when achievements start.
    /// </summary>
    public static double GetDPS()
    {
        // A null argument is the recount signal that Achievements.Start also sends, so no alert is
        // shown.
        Achievements.onAchievementUnlocked.Invoke(null);
        double dps = 0;
        foreach (Hero hero in instance.heroes)
        {
            dps += hero.GetDPS();
        }
        return dps;
    }

    public static double GetExtraClickDamagePercent()
    {
        double percent = 0;
        foreach (Hero hero in instance.heroes)
        {
            // Each hero's percent is added, not multiplied.
            percent += hero.GetExtraClickDamagePercent();
        }
        return percent;
    }

    public static double GetGoldFindMultiplier()
    {
        return GetPurchasedModProduct(Upgrade.Mod.GoldFind);
    }

    public static double GetUnitedFrontMultiplier()
    {
        return instance.unitedFrontMultiplier;
    }

    public static void DoTimeWarp()
    {
        foreach (Hero hero in instance.heroes)
        {
            hero.DoTimeWarp();
        }
    }

    /// <summary>
    /// Counts heroes with at least one level.
    /// </summary>
    public int GetTotalPurchasedHeroes()
    {
        int total = 0;
        foreach (Hero hero in heroes)
        {
            if (hero.curLevel > 0)
            {
                total++;
            }
        }
        return total;
    }

    public JSONObject ToJson()
    {
        // Written in hero order; FromJson reads by position, so the order of the heroes array must
        // not change between saves.
        JSONObject json = new JSONObject(JSONObject.Type.ARRAY);
        foreach (Hero hero in heroes)
        {
            json.Add(hero.ToJson());
        }
        return json;
    }

    /// <summary>
    /// The united front multiplier is rebuilt from the loaded upgrades, and the heroes follow it.
    /// </summary>
    public void FromJson(JSONObject json)
    {
        for (int i = 0; i < json.Count; i++)
        {
            heroes[i].FromJson(json[i]);
        }
        // Also raises onUnitedFrontChanged, so listeners pick up the loaded multiplier.
        OnUnitedFrontAdded();
    }
}
