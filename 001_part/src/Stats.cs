using System.Globalization;
using UnityEngine.Events;
using UnityEngine;

/// <summary>
/// Every statistic the game counts, by name. The Stat objects are made with the component, so
/// other classes can fetch and keep them in their own Awake; FromJson updates them in place.
/// </summary>
public class Stats : MonoBehaviour
{
    public class StatChangedEvent : UnityEvent<Stat> {}

    public class Stat
    {
        public string name;
        /// <summary>
        /// Name used in the save and by the web service: "Total Kills" gives "total_kills".
        /// </summary>
        public string key;
        public StatChangedEvent onStatChanged = new StatChangedEvent();

        private double statValue;

        public Stat(string name)
        {
            this.name = name;
            key = name.ToLower().Replace(' ', '_');
        }

        /// <summary>
        /// Every assignment raises onStatChanged.
        /// </summary>
        public double value
        {
            get { return statValue; }
            set
            {
                statValue = value;
                onStatChanged.Invoke(this);
            }
        }
    }

    // In the order the stats panel lists them.
    private Stat[] stats =
    {
        new Stat("Total Kills"),
        new Stat("Total Red Kills"),
        new Stat("Total White Kills"),
        new Stat("Total Gold Kills"),
        new Stat("Total Rainbow Kills"),
        new Stat("Total Rainbow Ball Kills"),
        new Stat("Total Clicks"),
        new Stat("Total Critical Strikes"),
        new Stat("Total Gold"),
        new Stat("Hoard Gold"),
        new Stat("Max Arena"),
        new Stat("Timeline Max Wave"),
        new Stat("Total Upgrades"),
        new Stat("Total Promotions"),
        new Stat("Max Spec Ops"),
        new Stat("Total Dimension Shifts"),
        new Stat("Total Time Cubes"),
        new Stat("Timeline Time Cubes"),
        new Stat("Timeline Max Time Cubes"),
        new Stat("Total Time Warps"),
        new Stat("Total Redos"),
    };

    public Stat GetStat(string name)
    {
        return System.Array.Find(stats, stat => stat.name == name);
    }

    public Stat[] GetStats()
    {
        return stats;
    }

    public JSONObject ToJson()
    {
        var json = new JSONObject();
        // Stored as round-trip strings: a JSON number would lose precision on large totals.
        foreach (Stat stat in stats)
        {
            json.AddField(stat.key, stat.value.ToString("R", CultureInfo.InvariantCulture));
        }
        return json;
    }

    public void FromJson(JSONObject json)
    {
        foreach (Stat stat in stats)
        {
            stat.value = double.Parse(json[stat.key].str, CultureInfo.InvariantCulture);
        }
    }
}
