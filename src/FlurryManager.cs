/*
 * Starts the Flurry agent on Android through JNI, building it with logging on for the current
 * Unity activity and flurryID, and keeps this object across scene loads.
 */
using UnityEngine;

public class FlurryManager : MonoBehaviour
{
    public string flurryID;
    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(gameObject);

        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject builderObject = new AndroidJavaObject("com.flurry.android.FlurryAgent$Builder");
        builderObject.Call<AndroidJavaObject>("withLogEnabled", true).Call("build", activity, flurryID);
    }
}
