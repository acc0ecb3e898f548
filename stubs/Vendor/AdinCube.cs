// Stand-in for the AdinCube ad SDK: AdinCube and its AdinCubeInterstitialEventManager,
// AdinCubeRewardedEventManager and AdinCubeBannerEventManager (plain: Init/Fetch make an ad ready at once).
// A shown interstitial or rewarded ad stays up for the rest of the frame and closes on the next frame (rewarded:
// completed, then hidden; interstitial: hidden), so the pause AdsManager sets while an ad is up can be seen;
// the host may close it sooner with AdinCube.CloseShownAds(). The host taps a shown banner with
// AdinCube.Banner.Click().
using System;
using UnityEngine;

public static class AdinCube
{
    public static void SetAndroidAppKey(string key)
    {
        Debug.Log("AdinCube: Android app key set");
    }

    public static void SetIOSAppKey(string key)
    {
        Debug.Log("AdinCube: iOS app key set");
    }

    // Host-facing: closes the interstitial or rewarded ad that is up, at once (else that happens on the next frame).
    public static void CloseShownAds()
    {
        Interstitial.Close();
        Rewarded.Close();
    }

    public static class UserConsent
    {
        public static void Ask()
        {
            Debug.Log("AdinCube: user consent asked");
        }
    }

    public static class Interstitial
    {
        private static bool ready;
        private static bool shown;

        public static void Init()
        {
            ready = true;
        }

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show()
        {
            if (!ready) return;
            ready = false;
            shown = true;
            Debug.Log("AdinCube: interstitial shown");
            VendorCallbacks.NextFrame(Close);
        }

        internal static void Close()
        {
            if (!shown) return;
            shown = false;
            Debug.Log("AdinCube: interstitial hidden");
            AdinCubeInterstitialEventManager.RaiseHidden();
        }
    }

    public static class Rewarded
    {
        private static bool ready;
        private static bool shown;

        public static void Fetch()
        {
            ready = true;
        }

        public static bool IsReady()
        {
            return ready;
        }

        public static void Show()
        {
            if (!ready) return;
            ready = false;
            shown = true;
            Debug.Log("AdinCube: rewarded shown");
            VendorCallbacks.NextFrame(Close);
        }

        internal static void Close()
        {
            if (!shown) return;
            shown = false;
            Debug.Log("AdinCube: rewarded completed");
            AdinCubeRewardedEventManager.RaiseCompleted();
            Debug.Log("AdinCube: rewarded hidden");
            AdinCubeRewardedEventManager.RaiseHidden();
        }
    }

    public static class Banner
    {
        public enum Size { BANNER_300x250 }
        public enum Position { TOP }

        // Host-facing: whether a banner is up.
        public static bool IsShown { get; private set; }

        public static void Show(Size size, Position position)
        {
            IsShown = true;
            Debug.Log("AdinCube: banner shown");
        }

        public static void Hide()
        {
            if (!IsShown) return;
            IsShown = false;
            Debug.Log("AdinCube: banner hidden");
        }

        // Host-facing: the player taps the banner (nothing when no banner is up).
        public static void Click()
        {
            if (!IsShown) return;
            Debug.Log("AdinCube: banner clicked");
            AdinCubeBannerEventManager.RaiseClicked();
        }
    }
}

public static class AdinCubeInterstitialEventManager
{
    public static event Action OnAdHidden;

    internal static void RaiseHidden() { OnAdHidden?.Invoke(); }
}

public static class AdinCubeRewardedEventManager
{
    public static event Action OnAdCompleted;
    public static event Action OnAdHidden;

    internal static void RaiseCompleted() { OnAdCompleted?.Invoke(); }
    internal static void RaiseHidden() { OnAdHidden?.Invoke(); }
}

public static class AdinCubeBannerEventManager
{
    public static event Action OnAdClicked;

    internal static void RaiseClicked() { OnAdClicked?.Invoke(); }
}
