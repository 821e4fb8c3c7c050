using System;

/// <summary>
/// Number and time formats shared by the UI.
/// </summary>
public static class ClickerUtils
{
    public const int SECONDS_PER_MINUTE = 60;
    public const int SECONDS_PER_HOUR = 3600;

    private static readonly string[] SUFFIXES = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

    /// <summary>
    /// Values that round to under 1000 show as whole numbers, hiding any fraction. Larger ones keep
    /// two decimals and a suffix (1234 gives "1.23K", 4560000 gives "4.56M"; rounding carries into
    /// the next suffix, so 999999 gives "1.00M"), or take the scientific form ("1.23e+3") when the
    /// ScientificNotation setting is on or the suffixes run out.
    /// </summary>
    public static string FormatValue(double value)
    {
        if (value < 999.5)
        {
            return value.ToString("0");
        }

        int group = (int)(Math.Log10(Math.Max(value, 1000)) / 3);
        if (Math.Round(value / Math.Pow(1000, group), 2) >= 1000)
        {
            group++;
        }
        if (Settings.GetToggleValue(Settings.Setting_Toggle.ScientificNotation) || group >= SUFFIXES.Length)
        {
            return value.ToString("0.00e+0");
        }
        return (value / Math.Pow(1000, group)).ToString("0.00") + SUFFIXES[group];
    }

    /// <summary>
    /// Rounds up to whole seconds: "45s" under a minute, then "4:05" and "1:04:05".
    /// </summary>
    public static string FormatSeconds(float seconds)
    {
        int total = (int)Math.Ceiling(seconds);
        if (total < SECONDS_PER_MINUTE)
        {
            return total + "s";
        }
        if (total < SECONDS_PER_HOUR)
        {
            return string.Format("{0}:{1:00}", total / SECONDS_PER_MINUTE, total % SECONDS_PER_MINUTE);
        }
        return string.Format("{0}:{1:00}:{2:00}", total / SECONDS_PER_HOUR, total / SECONDS_PER_MINUTE % 60, total % SECONDS_PER_MINUTE);
    }
}
