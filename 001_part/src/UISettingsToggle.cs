/*
 * Keeps a UI toggle and a boolean setting in sync both ways: user changes write to Settings, and
 * Settings change events update the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Toggle ) )]
public class UISettingsToggle : MonoBehaviour
{
    private static readonly string KEY = "NumberDisplayType";

    private Toggle toggle;
    
    public Settings.Setting_Toggle setting;
    public Text textCaption;
    public Text textHint;

    void Awake ()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener( OnToggled );
    }

    void Start()
    {
        // Read once here. Later changes arrive through the listener added next.
        toggle.isOn = Settings.GetToggleValue( setting );
        Settings.onToggleChanged.AddListener( OnToggleChanged );
    }

    void OnToggleChanged( Settings.Setting_Toggle settingToggle, bool isEnabled )
    {
        if( settingToggle != setting ) return;
        if( toggle == null ) return;
        // Skipping when the toggle already matches avoids setting isOn. A change to isOn would
        // fire OnToggled and write the setting back.
        if( isEnabled == toggle.isOn ) return;

        toggle.isOn = isEnabled;
    }

    void OnToggled( bool isChecked )
    {
        Settings.SetToggleValue( setting, isChecked );
    }
}
