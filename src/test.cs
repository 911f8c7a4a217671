/*
 * Draws a debug button that sets up the ad SDK and shows a banner.
 */
using UnityEngine;

public class test : MonoBehaviour {

    void OnGUI()
    {
        if(GUI.Button(new Rect(240, 100, 100, 60), "showbanner"))
        {
            // The SDK is initialized on each click, just before the banner is requested.
            admob.Admob.Instance().initSDK("YOUR_ADMOB_APP_ID", new admob.AdProperties());
            admob.Admob.Instance().showBannerRelative("YOUR_ADMOB_BANNER_UNIT_ID", admob.AdSize.BANNER, admob.AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
        }
    }
}
