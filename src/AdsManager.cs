/*
 * Wraps AdinCube interstitial, banner and rewarded ads. Showing an interstitial or rewarded ad
 * pauses time and mutes audio, and the SDK's hidden callback restores both. Rewarded completion is
 * rebroadcast as OnRewardedCompleted, and listeners read the static rewardedState to learn what
 * the reward is for. Each shown ad and each banner click is also sent to AppsFlyer as an event
 * whose name joins the app version, a first-start flag and the ad kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Set by the caller before ShowRewarded to say what the reward unlocks.
/// </summary>
public enum RewardedState
{
    None,
    restart,
    returnBack,
    AutoJump,
    AutoJumpRespawn,
    backToDay,
    levelOneRestart,
    skipQuest,
    Hint,
    Shop
}

public class AdsManager : MonoBehaviour
{
    public static event Action OnRewardedCompleted;
    public static RewardedState rewardedState;
    public static AdsManager Instance;

    private void OnEnable()
    {
        AdinCubeInterstitialEventManager.OnAdHidden         += InterstitialClosed;

        AdinCubeRewardedEventManager.OnAdCompleted += RewardedShown;
        AdinCubeRewardedEventManager.OnAdHidden         += RewardedClosed;
            
        AdinCubeBannerEventManager.OnAdClicked        += OnBannerClicked;
    }

    private void OnDisable()
    {
        AdinCubeInterstitialEventManager.OnAdHidden         -= InterstitialClosed;

         AdinCubeRewardedEventManager.OnAdCompleted -= RewardedShown;
         AdinCubeRewardedEventManager.OnAdHidden         -= RewardedClosed;
            
         AdinCubeBannerEventManager.OnAdClicked        -= OnBannerClicked;
    }
    
    private void Awake()
    {
        InitSingleton();
        if (Instance != this) return;
        
        DontDestroyOnLoad(gameObject);
        
        AdinCube.SetAndroidAppKey("YOUR_ANDROID_APP_KEY");         
        AdinCube.SetIOSAppKey("YOUR_IOS_APP_KEY");             
        // Consent is asked before the first rewarded fetch and the interstitial initialisation.
        AdinCube.UserConsent.Ask();

        AdinCube.Rewarded.Fetch();
        AdinCube.Interstitial.Init();
    }

    private void InitSingleton()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    #region Interstitial

    public void ShowInterstitial()
    {
        // Skipped when no ad is ready or Settings.NoAds is set, and in that case the game is not
        // paused.
        if (AdinCube.Interstitial.IsReady() && !Settings.NoAds) 
        {
            //pause the game
            Time.timeScale = 0.0f;
            AudioListener.volume = 0.0f;
            AdinCube.Interstitial.Show();
            
            AFInterShown();
        }
    }

    public void InterstitialShown() 
    {
        EnableAllAfterAds();
    }

    public void InterstitialError(string errorCode) 
    {
        EnableAllAfterAds();
    }

    public void InterstitialClosed() 
    {
        EnableAllAfterAds();
        // Re-initialised after each close so a new interstitial can load.
        AdinCube.Interstitial.Init();
    }

    public void InterstitialClicked() 
    {
        EnableAllAfterAds();
    }

    private void EnableAllAfterAds()
    {
        // Restores fixed values of 1, not the scale and volume that were in place before the ad.
        Time.timeScale = 1.0f;
        AudioListener.volume = 1.0f;
    }

    #endregion

    #region Banner

    public void ShowBanner()
    {
        if (!Settings.NoAds)
        {
            AdinCube.Banner.Show(AdinCube.Banner.Size.BANNER_300x250, AdinCube.Banner.Position.TOP);
            AFBannerShown();
        }
    }

    public void HideBanner()
    {
        AdinCube.Banner.Hide();
    }

    public void OnBannerClicked() {


        // A StartsCount of exactly 1 gives flag 1; any other value, including 0 when unset, gives
        // 0. Example: on a first start the event name is the app version followed by
        // -fs1-ad_load_press-loading_screen.
        var isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;

        var eventValues = new Dictionary<string, string>();

        eventValues.Add(Application.version + "-fs" + isFirstLaunch + "-ad_load_press-loading_screen", "");
        
        AppsFlyer.trackRichEvent(Application.version + "-fs" + isFirstLaunch + "-ad_load_press-loading_screen", eventValues);
    }

 

    #endregion

    #region Rewarded

    public void ShowRewarded()
    {
        // If no rewarded ad is ready, nothing happens and OnRewardedCompleted is never raised, so
        // no reward is given.
        if (AdinCube.Rewarded.IsReady()) 
        {            
            //pause the game
            Time.timeScale = 0.0f;
            AudioListener.volume = 0.0f;
            AdinCube.Rewarded.Show();

            AFRevardedShown();
        }
    }

    public void RewardedShown() 
    {
        // Raised on completion only. Time and sound resume later, in RewardedClosed, when the ad
        // is hidden.
        OnRewardedCompleted?.Invoke();
    }
    
    public void RewardedError(string erroreCode) 
    {
        EnableAllAfterAds();
    }

    public void RewardedClosed() 
    {
        EnableAllAfterAds();
        // Fetches the next rewarded ad so a later ShowRewarded can find one ready.
        AdinCube.Rewarded.Fetch();
    }

    public void RewardedClicked() 
    {
        EnableAllAfterAds();
    }
    #endregion
    
    private void AFBannerShown()
    {
        var isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;

        var eventValues = new Dictionary<string, string>();

        eventValues.Add(Application.version + "-fs" + isFirstLaunch + "-ad_load_show-loading_screen", "");
        
        AppsFlyer.trackRichEvent(Application.version + "-fs" + isFirstLaunch + "-ad_load_show-loading_screen", eventValues);
    }
    
    private void AFInterShown()
    {
        var isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;

        var eventValues = new Dictionary<string, string>();

        // Appends the saved chapter number, which reads as 0 if currentChapter was never saved.
        eventValues.Add(Application.version + "-fs" + isFirstLaunch + "-ad_inter_show-ch" + PlayerPrefs.GetInt("currentChapter"), "");
        
        AppsFlyer.trackRichEvent(Application.version + "-fs" + isFirstLaunch + "-ad_inter_show-ch" + PlayerPrefs.GetInt("currentChapter"), eventValues);
    }
    
    private void AFRevardedShown()
    {
        var isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;

        var eventValues = new Dictionary<string, string>();

        eventValues.Add(Application.version + "-fs" + isFirstLaunch + "-ad_rewarded_show-ch" + PlayerPrefs.GetInt("currentChapter"), "");
        
        AppsFlyer.trackRichEvent(Application.version + "-fs" + isFirstLaunch + "-ad_rewarded_show-ch" + PlayerPrefs.GetInt("currentChapter"), eventValues);
    }
}
