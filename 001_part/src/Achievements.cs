using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// A fixed table of achievements, each had once one stat reaches its threshold, so the saved
/// stats decide them and no save section is needed. Needs Stats awake first, and must itself
/// wake before anything that reads GetDPSMultiplier or GetAdditionalClickDamage.
/// </summary>
public class Achievements : MonoBehaviour
{
    public class AchievementEvent : UnityEvent<Achievement> {}

    /// <summary>
    /// Created with the class so UIAlerts can subscribe in its Awake. A null argument means
    /// "recount the rewards" and shows no alert.
    /// </summary>
    public static AchievementEvent onAchievementUnlocked = new AchievementEvent();

    public class Achievement
    {
        public string name;
        /// <summary>
        /// "requirement\nreward"; UIAlerts shows the last line.
        /// </summary>
        public string description;
        public Sprite sprite;
        public AchievementEvent onAchievementUnlocked = new AchievementEvent();

        public string statName;
        public double statMax;
        public double dpsBonus;
        public double clickDamage;
        public Stats.Stat stat;
        public bool unlocked;

        public Achievement(string name, string description, string statName, double statMax, double dpsBonus, double clickDamage)
        {
            this.name = name;
            this.description = description;
            this.statName = statName;
            this.statMax = statMax;
            this.dpsBonus = dpsBonus;
            this.clickDamage = clickDamage;
        }

        public bool HasAchievement()
        {
            return stat.value >= statMax;
        }

        public double GetStatProgress()
        {
            return stat.value;
        }

        public double GetStatMax()
        {
            return statMax;
        }
    }

    public Stats stats;

    private static Achievements instance;

    private Achievement[] achievements =
    {
        new Achievement("Trigger Finger", "Fire 100 shots\n+1 Bullet Damage", "Total Clicks", 100, 0, 1),
        new Achievement("Trigger Happy", "Fire 1,000 shots\n+10 Bullet Damage", "Total Clicks", 1000, 0, 10),
        new Achievement("Block Breaker", "Destroy 100 blocks\n+10% DPS", "Total Kills", 100, 0.1, 0),
        new Achievement("Demolisher", "Destroy 10,000 blocks\n+25% DPS", "Total Kills", 10000, 0.25, 0),
        new Achievement("Wave Rider", "Reach wave 10\n+10% DPS", "Max Arena", 10, 0.1, 0),
        new Achievement("Veteran", "Reach wave 100\n+25% DPS", "Max Arena", 100, 0.25, 0),
        new Achievement("Gold Digger", "Earn 1,000 gold\n+10% DPS", "Total Gold", 1000, 0.1, 0),
        new Achievement("Tycoon", "Earn 1M gold\n+25% DPS", "Total Gold", 1e6, 0.25, 0),
    };

    void Awake()
    {
        instance = this;
        foreach (Achievement achievement in achievements)
        {
            achievement.stat = stats.GetStat(achievement.statName);
        }
    }

    /// <summary>
    /// Runs after SaveLoad.Awake has loaded the stats: achievements had by then unlock silently,
    /// and only later ones raise the unlock events.
    /// </summary>
    void Start()
    {
        foreach (Achievement achievement in achievements)
        {
            achievement.unlocked = achievement.HasAchievement();
            achievement.stat.onStatChanged.AddListener(stat => OnStatChanged(achievement));
        }
        // Lets listeners such as Hero count the rewards of the loaded achievements.
        onAchievementUnlocked.Invoke(null);
    }

    void OnDestroy()
    {
        // The event outlives the scene, so the listeners of the unloaded scene are dropped.
        onAchievementUnlocked.RemoveAllListeners();
    }

    void OnStatChanged(Achievement achievement)
    {
        if (achievement.unlocked || !achievement.HasAchievement())
        {
            return;
        }
        achievement.unlocked = true;
        achievement.onAchievementUnlocked.Invoke(achievement);
        onAchievementUnlocked.Invoke(achievement);
        ProfileManager.OnAchievementUnlocked(achievement);
    }

    public Achievement[] GetAchievements()
    {
        return achievements;
    }

    public static double GetDPSMultiplier()
    {
        double multiplier = 1;
        foreach (Achievement achievement in instance.achievements)
        {
            if (achievement.HasAchievement())
            {
                multiplier += achievement.dpsBonus;
            }
        }
        return multiplier;
    }

    public static double GetAdditionalClickDamage()
    {
        double damage = 0;
        foreach (Achievement achievement in instance.achievements)
        {
            if (achievement.HasAchievement())
            {
                damage += achievement.clickDamage;
            }
        }
        return damage;
    }
}
