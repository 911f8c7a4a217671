using UnityEngine;
using admob;

/// <summary>
/// The game's ads through the AdMob plug-in: a banner while the transition is closed, and a video
/// ad. Nothing shows once the player has bought NoAds.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    public string appId = "YOUR_ADMOB_APP_ID";
    public string bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
    public string videoId = "YOUR_ADMOB_VIDEO_UNIT_ID";

    void Awake()
    {
        instance = this;
        Admob.Instance().initSDK(appId, new AdProperties());
        Admob.Instance().loadRewardedVideo(videoId);
    }

    public void showBannerAd()
    {
        if (GameController.instance.NoAds != 0)
            return;
        Admob.Instance().showBannerRelative(bannerId, AdSize.BANNER, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
    }

    public void hideBanner()
    {
        Admob.Instance().removeBanner("defaultBanner");
    }

    public void showVideoAd()
    {
        if (GameController.instance.NoAds != 0)
            return;
        if (Admob.Instance().isRewardedVideoReady())
            Admob.Instance().showRewardedVideo();
        Admob.Instance().loadRewardedVideo(videoId);
    }
}
