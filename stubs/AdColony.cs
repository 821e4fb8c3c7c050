// Stands in for the AdColony ad SDK: no ad network, so a video is never available.
public static class AdColony
{
    public delegate void VideoFinishedDelegate(bool adWasShown);
    public delegate void VideoFinishedWithInfoDelegate(AdColonyAd ad);

    public static VideoFinishedDelegate OnVideoFinished;
    public static VideoFinishedWithInfoDelegate OnVideoFinishedWithInfo;

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
    }

    public static bool IsVideoAvailable(string zoneId) => false;

    public static bool ShowVideoAd(string zoneId) => false;
}

public class AdColonyAd
{
    public bool shown;
}
