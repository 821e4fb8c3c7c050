/*
 * Steps one setting through a fixed list of integer values on each click and shows the caption and
 * hint for the current value.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Toggle ) )]
public class UISettingsMultiToggle : MonoBehaviour
{
    private Button button;

    public Settings.Setting_Toggle setting;
    public Text textCaption;
    public Text textHint;

    /// <summary>
    /// Must equal one of the entries in values for a click or refresh to have any effect.
    /// </summary>
    private int curValue;

    public int[] values;
    public string[] captions;
    public string[] hints;

    void Awake ()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener( OnClick );
    }

    void Start()
    {
        curValue = Settings.GetToggleMultiValue( setting );
        Refresh();
    }
    

    void OnClick()
    {
        // For values {0,1,2} with curValue 2, the match is at index 2 and (2+1)%3 wraps to index
        // 0. If nothing matches, curValue stays unchanged but is still saved.
        for( int i = 0; i < values.Length; i++ )
        {
            if( values[i] == curValue )
            {
                int nextIndex = ( i + 1 ) % values.Length;
                curValue = values[nextIndex];
                break;
            }
        }

        Settings.SetToggleValue( setting, curValue );
        Refresh();
    }

    void Refresh()
    {
        // captions and hints are read at the same index as values, so all three arrays must line
        // up.
        for( int i = 0; i < values.Length; i++ )
        {
            if( values[i] == curValue )
            {
                textCaption.text = captions[i];
                textHint.text = hints[i];
                break;
            }
        }
    }
}
