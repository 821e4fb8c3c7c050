/*
 * Wraps the AdColony SDK behind static calls on one scene object that persists across scene loads.
 * Awake records the instance, configures the SDK with the app version and the chosen app id and
 * zone, and subscribes to both video-finished events. ShowAd stores a callback and plays a video
 * if the zone has one ready. Either finished event then runs that callback once.
 */
using UnityEngine;

public class AdColonyHelper : MonoBehaviour
{
    [System.Serializable]
    public struct GameInfo
    {
        [SerializeField]
        public string appId;

        [SerializeField]
        public string zoneString;
    }

    public AdColonyHelper.GameInfo iOS;
    public AdColonyHelper.GameInfo android;

    /// <summary>
    /// Set in Awake; until then every static method returns false.
    /// </summary>
    private static AdColonyHelper instance;
    private System.Action onVideoCompleteCallback;

    void Awake()
    {
        instance = this;

        DontDestroyOnLoad( gameObject );

        AdColony.Configure( Application.version, GetGameInfo().appId, new string[] { GetGameInfo().zoneString } );
        AdColony.OnVideoFinished += OnVideoFinished;
        AdColony.OnVideoFinishedWithInfo += OnVideoFinishedWithInfo;
    }

    /// <summary>
    /// Returns the android entry, which supplies both the app id and the zone string.
    /// </summary>
    private static AdColonyHelper.GameInfo GetGameInfo()
    {
        return instance.android;
    }

    public static bool IsAdAvailable()
    {
        if( instance == null ) return false;

        return false;
    }

    public static bool ShowAd( System.Action showAdCallback )
    {
        if( instance == null ) return false;

        // Stored before the availability check, so a refused request still replaces any earlier
        // pending callback.
        instance.onVideoCompleteCallback = showAdCallback;

        if( AdColony.IsVideoAvailable( GetGameInfo().zoneString ) )
        {
            AdColony.ShowVideoAd( GetGameInfo().zoneString );
            return true;
        }

        return false;
    }

    void OnVideoFinished( bool adWasShown )
    {
        if( adWasShown )
        {
            OnVideoComplete();
        }
    }

    void OnVideoFinishedWithInfo( AdColonyAd ad )
    {
        if( ad.shown )
        {
            OnVideoComplete();
        }
    }

    /// <summary>
    /// Clearing after the call means a second finished event for the same video finds nothing to
    /// run.
    /// </summary>
    void OnVideoComplete()
    {
        if( onVideoCompleteCallback != null )
        {
            onVideoCompleteCallback();
            onVideoCompleteCallback = null;
        }
    }
}
