/*
 * Opens the Android share sheet. It builds an ACTION_SEND intent with a plain-text subject and a
 * store link as the body, then starts it from Unity's current activity through the Java bridge.
 * These Java classes exist only in an Android player.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShareApp : MonoBehaviour
{   
    private string subject = "Brick Breaker - Snake -";
    private string body = "https://play.google.com/store/apps/details?id=com.example.BrickBreakerSnake";

    public void shareText()
    {
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        // The Intent setters return the Intent, which is why the calls use the AndroidJavaObject
        // return type.
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivity.Call("startActivity", intentObject);
    }
}
