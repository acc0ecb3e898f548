/*
 * Starts the Facebook SDK on Awake and logs an app activation once the SDK is ready, either at
 * once or from InitCallback. Time is paused while the SDK hides the game.
 */
using UnityEngine;
using Facebook.Unity;
public class FacebookManager : MonoBehaviour
{
    private  void Awake()
    {
        if (!FB.IsInitialized)
        {
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback ()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Setting timeScale back to 1 on return overrides any other scale the game had set.
    /// </summary>
    private void OnHideUnity (bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

}
