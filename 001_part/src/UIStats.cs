/*
 * Builds a rich-text list of combat and economy multipliers followed by the entries from Stats. It
 * refreshes once at start and then every five seconds while its canvas is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Canvas ) )]
public class UIStats : MonoBehaviour
{
    public Stats stats;
    public Text textStatsList;

    /// <summary>
    /// Used to skip refreshes while the panel is not visible.
    /// </summary>
    private Canvas canvas;

    void Awake ()
    {
        canvas = GetComponent<Canvas>();
    }

    void Start()
    {
        // Repeats every 5 seconds, starting right away. RefreshTimer does the visibility check.
        InvokeRepeating( "RefreshTimer", 0f, 5f );
        Refresh();
    }

    void RefreshTimer()
    {
        // A hidden canvas skips the whole string rebuild.
        if( !canvas.enabled ) return;
        Refresh();
    }

    void Refresh()
    {
        string statString = string.Empty;
        // A chance of 0.05 is shown as "5.00%".
        statString += string.Format( "{0}: <color=#fff>{1}%</color>", "Critical Strike Chance", ( Skills.GetCriticalChance() * 100f ).ToString( "0.00" ) );
        statString += string.Format( "\n{0}: <color=#fff>{1}x</color>", "Critical Strike Multiplier", Skills.GetCriticalMultiplier().ToString( "0.00" ) );
        statString += string.Format( "\n{0}: <color=#fff>+{1}</color>", "Achievements Bullet Damage", ClickerUtils.FormatValue( Achievements.GetAdditionalClickDamage() ) );
        statString += string.Format( "\n{0}: <color=#fff>{1}x</color>", "Achievements DPS Multiplier", Achievements.GetDPSMultiplier().ToString( "0.00" ) );
        statString += string.Format( "\n{0}: <color=#fff>{1}x</color>", "United Front DPS Multiplier", Heroes.GetUnitedFrontMultiplier().ToString( "0.00" ) );
        statString += string.Format( "\n{0}: <color=#fff>{1}x</color>", "Team Gold Find Multiplier", Heroes.GetGoldFindMultiplier().ToString( "0.00" ) );
        // Ends with a newline so the Stats entries below start after a blank line.
        statString += string.Format( "\n{0}: <color=#fff>{1} ({2}x DPS)</color>\n", "Current Dimension Shifts", ActiveAbilities.GetDimensionShifts().ToString(), ActiveAbilities.GetDimensionShiftMultiplier().ToString( "0.00" ) );
        
        foreach( Stats.Stat stat in stats.GetStats() )
        {
            // Each Stats entry goes through FormatValue, unlike the fixed two-decimal multipliers
            // above.
            statString += string.Format( "\n{0}: <color=#fff>{1}</color>", stat.name, ClickerUtils.FormatValue( stat.value ) );
        }

        textStatsList.text = statString;
    }

}
