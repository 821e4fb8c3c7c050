/*
 * Switches the desaturate and bloom effects together to follow the PostProcessing setting, once at
 * Start and again whenever that toggle changes.
 */
using UnityEngine;

/// <summary>
/// CameraPostEffects enables or disables image effects based on settings.
/// </summary>
public class CameraPostEffects : MonoBehaviour {

	public UnityStandardAssets.ImageEffects.DesaturateEffect desaturateEffect;
	public UnityStandardAssets.ImageEffects.BloomAndFlares bloomAndFlares;
	
	private void Start()
	{
		RefreshEffects();
		
		Settings.onToggleChanged.AddListener( OnSettingsToggleChanged );
	}
	
	private void OnSettingsToggleChanged( Settings.Setting_Toggle settingsToggle, bool isEnabled )
	{
		// Other toggles are ignored; the new value is read back from Settings rather than taken
		// from isEnabled.
		if( settingsToggle ==  Settings.Setting_Toggle.PostProcessing )
		{
			RefreshEffects();
		}
	}
	
	private void RefreshEffects()
	{
		bool enabled = Settings.GetToggleValue( Settings.Setting_Toggle.PostProcessing );
		
		desaturateEffect.enabled = enabled;
		bloomAndFlares.enabled = enabled;
	}
}
