/*
 * Starts the Facebook SDK and reports an app activation at launch and each time the app returns
 * from pause. When the SDK is not ready, it initializes first and activates from the init
 * callback. LogAchievedLevelEvent sends the standard achieved-level event with the level as its
 * parameter.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FBManager : MonoBehaviour
{

	void Awake ()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                FB.ActivateApp();
            });
        }
        else
        {
            FB.ActivateApp();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
        {
            if (!FB.IsInitialized)
            {
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
            else
            {
                FB.ActivateApp();
            }
        }
    }

    public void LogAchievedLevelEvent(string level)
    {
        var paramms = new Dictionary<string, object>();
        paramms[AppEventParameterName.Level] = level;
        FB.LogAppEvent(AppEventName.AchievedLevel, parameters: paramms);
    }
}
