/*
 * Picks which screen dimension the sibling CanvasScaler follows, based on the aspect ratio at
 * start.
 */
using UnityEngine;

[RequireComponent( typeof( UnityEngine.UI.CanvasScaler ) )]
public class CanvasScalerHelper : MonoBehaviour
{
    private UnityEngine.UI.CanvasScaler _canvasScaler;
    private UnityEngine.UI.CanvasScaler canvasScaler
    {
        get
        {
            if( _canvasScaler == null )
            {
                _canvasScaler = GetComponent<UnityEngine.UI.CanvasScaler>();
            }

            return _canvasScaler;
        }
    }

    void Start()
    {
        // A 1920x1080 screen (about 1.78) matches height; 1600x1200 (1.33) matches width.
        if( (float)Screen.width / (float)Screen.height > 1.6666666f )
        {
            canvasScaler.matchWidthOrHeight = 1f;
        }
        else
        {
            canvasScaler.matchWidthOrHeight = 0f;
        }
    }
}
