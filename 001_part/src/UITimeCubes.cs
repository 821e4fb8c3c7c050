/*
 * Shows the total time cube count and the DPS multiplier they give, refreshed on every change
 * event. A click on an optional sibling Button opens the artifacts pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimeCubes : MonoBehaviour
{
    public Text textTimeCubeCount;
    public Text textHint;

    public NewGamePlus newGamePlus;
    public Button buttonArtifacts;

    private Button button;

    void Start()
    {
        NewGamePlus.onTimeCubesChanged.AddListener( OnTimeCubesChanged );
        button = GetComponent<Button>();

        // The Button is optional, so the label also works as plain text.
        if( button != null )
        {
            button.onClick.AddListener( OnClickTimeCubes );
        }

        Refresh();
    }

    void OnTimeCubesChanged()
    {
        Refresh();
    }

    void Refresh()
    {
        string tcCount = newGamePlus.GetTotalTimeCubes().ToString( "#,##0" );
        textTimeCubeCount.text = tcCount;

        // A multiplier of 12.34 is shown as "12.3x DPS".
        string tcDPSMult = NewGamePlus.GetTimeCubeDPSMultiplier().ToString( "#,##0.0" );
        textHint.text = string.Format( "Time Cubes\n{0}x DPS", tcDPSMult );
    }

    void OnClickTimeCubes()
    {
        // Show the pop-up
        UIPopUpArtifacts.ShowPopUp();
    }
}
