// Stand-in for the AdMob plug-in for Unity (admob): shows no ads; prints a line for each call and
// keeps whether a banner shows and how many videos were shown.
namespace admob
{
    public class AdProperties { }

    public class AdSize
    {
        public static readonly AdSize BANNER = new AdSize();
    }

    public static class AdPosition
    {
        public const int BOTTOM_CENTER = 5;
    }

    public class Admob
    {
        static Admob instance;
        public bool initialized, bannerShowing;
        public int videosShown;
        bool videoLoaded;

        public static Admob Instance() => instance ?? (instance = new Admob());

        static void Say(string call) { System.Console.WriteLine("Admob." + call); }

        public void initSDK(string appId, AdProperties properties)
        {
            initialized = true;
            Say("initSDK " + appId);
        }

        public void showBannerRelative(string adUnitId, AdSize size, int position, int marginY, string instanceName)
        {
            bannerShowing = initialized;
            Say("showBannerRelative " + instanceName + (initialized ? "" : " (SDK not initialised)"));
        }

        public void removeBanner(string instanceName)
        {
            bannerShowing = false;
            Say("removeBanner " + instanceName);
        }

        public void loadRewardedVideo(string adUnitId)
        {
            // Here the video counts as loaded at once, but only if initSDK ran first; the real
            // plug-in loads it over the network and is ready later.
            videoLoaded = initialized;
            Say("loadRewardedVideo " + adUnitId);
        }

        public bool isRewardedVideoReady() => videoLoaded;

        public void showRewardedVideo()
        {
            if (videoLoaded)
                videosShown++;
            videoLoaded = false;
            Say("showRewardedVideo");
        }
    }
}
