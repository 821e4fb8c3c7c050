/*
 * Stores toggle settings in PlayerPrefs as integers, one key per Setting_Toggle member. A toggle
 * reads as on only when its stored value is exactly 1, while the int overloads let a setting hold
 * other values. Only the bool setter raises onToggleChanged, which Awake creates, so that setter
 * needs Awake to have run first.
 */
using UnityEngine;
using UnityEngine.Events;

public class Settings : MonoBehaviour
{
	public enum Setting_Toggle
	{
		RainbowAdsEnabled = 0,
		ScientificNotation,
		CustomCrosshair,
		PostProcessing,
		ReduceParticles,
		ScreenShake,
		LeftHandedWeapon,
		NumberNotation,
	}

	//////////////////////////////////////////////////////
	// EVENT HANDLER
	//////////////////////////////////////////////////////
	public class SettingsToggleEvent : UnityEvent<Setting_Toggle, bool> {}
	public static SettingsToggleEvent onToggleChanged = null;

	//////////////////////////////////////////////////////
	// MEMBERS
	//////////////////////////////////////////////////////
	static readonly string ACTIVATE_ALL_KEY = "ActivateAll";
	static bool isActivateAllEnabled = false;

	static readonly string RAINBOW_BALL_ADS_KEY = "RainbowBallAds";
	static bool rainbowBallAdsEnabled = true;

	/// <summary>
	/// Both arrays are indexed by the Setting_Toggle value, so their order must match the enum;
	/// RainbowAdsEnabled reads the RainbowBallAds key and defaults to on.
	/// </summary>
	static string[] SETTING_KEYS = { "RainbowBallAds", "NumberDisplayType", "CustomCrosshair", "PostProcessing", "ReduceParticles", "ScreenShake", "LeftHandedWeapon", "NumberNotation" };
	static int[] SETTING_DEFAULTS = { 1, 0, 0, 1, 0, 1, 0, 0 };

	//////////////////////////////////////////////////////
	// INTERNAL
	//////////////////////////////////////////////////////
	void Awake ()
	{
		onToggleChanged = new SettingsToggleEvent ();
	}

	public static bool GetToggleValue (Setting_Toggle setting)
	{
		return PlayerPrefs.GetInt (SETTING_KEYS [(int)setting], SETTING_DEFAULTS [(int)setting]) == 1;
	}

	public static void SetToggleValue (Setting_Toggle setting, bool isEnabled)
	{
		PlayerPrefs.SetInt (SETTING_KEYS [(int)setting], isEnabled ? 1 : 0);	
		onToggleChanged.Invoke (setting, isEnabled);
	}

	public static int GetToggleMultiValue (Setting_Toggle setting)
	{
		return PlayerPrefs.GetInt (SETTING_KEYS [(int)setting], SETTING_DEFAULTS [(int)setting]);
	}

	public static void SetToggleValue (Setting_Toggle setting, int value)
	{
		// Unlike the bool overload, this raises no onToggleChanged event.
		PlayerPrefs.SetInt (SETTING_KEYS [(int)setting], value);	
	}
}
