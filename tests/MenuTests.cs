/*
 * Drives the menu and loading scenes through the engine host, then checks PlayerPrefs, the save
 * file, the engine log, the banner and the active scene name. Most tests load MainMenu, click
 * buttons and step frames. The loading-screen tests then use Fill to finish the bar and Tap to
 * leave. PayingStore is handed to the purchasing system when a purchase must succeed. Log lines
 * match by substring, so some tests clear the log before checking that something did not happen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

// The menu and loading scenes: new game, continue, music, no-ads purchase, rate us, SDK start, loading screen.
public class MenuTests : GameTest
{
    /// <summary>
    /// The save file lives in the test's own data folder: Play deletes it, Continue leaves it.
    /// </summary>
    string SavePath => Path.Combine(DataDir, "save_inv.dat");

    static Button Btn(string name) => GameObject.Find(name).GetComponent<Button>();
    static bool Logged(string text) => EngineHost.Log.Any(l => l.Contains(text));
    static string Scene => SceneController.ActiveSceneName();

    // Runs the loading screen until its bar is full and the tap prompt is up.
    static LoadingController Fill()
    {
        var loading = Object.FindObjectOfType<LoadingController>();
        // At most 3000 frames, so a bar that never fills ends the loop and the following asserts
        // fail instead of the test hanging.
        for (int i = 0; i < 3000 && loading.progressImage.fillAmount < 1; i++) EngineHost.Step();
        // One frame past a full bar is what hides the progress bar and shows the no-ads button.
        EngineHost.Step();
        return loading;
    }

    static void Tap(LoadingController loading)
    {
        Assert.True(loading.tapPanel.activeSelf);
        loading.tapPanel.GetComponent<TapPanel>().OnPointerClick(new PointerEventData(null));
        EngineHost.Step(2);
    }

    [Theory, InlineData(0), InlineData(1)]
    public void NewGameWipesTheSaveButNoAdsAndGoesThroughLoadingToTheLevel(int noAds)
    {
        // The banner starts hidden so the last check sees only what Play did to it.
        AdinCube.Banner.Hide();
        PlayerPrefs.SetInt("NoAds", noAds);
        // A bought-ads flag is set so the wipe can be seen to keep it only when NoAds is 1.
        PlayerPrefs.SetInt("AdsPurchased", 1);
        PlayerPrefs.SetInt("CurrentQuest", 3);
        File.WriteAllText(SavePath, "inventory");
        Load("MainMenu");

        Click(Btn("Play"));
        // Play deletes the save and quest progress, stops the menu music, and shows the banner
        // only without no-ads.
        Assert.False(File.Exists(SavePath));
        Assert.False(PlayerPrefs.HasKey("CurrentQuest"));
        Assert.Equal(noAds, PlayerPrefs.GetInt("NoAds"));
        Assert.Equal(noAds == 1, PlayerPrefs.HasKey("AdsPurchased"));
        Assert.False(AudioController.Instance.mainSource.isPlaying);
        Assert.Equal(noAds == 0, AdinCube.Banner.IsShown);

        // The switch to Loading comes one frame after the click; loadedLevelName names the level
        // the loading screen opens next.
        EngineHost.Step();
        Assert.Equal("Loading", Scene);
        Assert.Equal("SimpleGameLevel", SceneController.loadedLevelName);
    }

    [Fact]
    public void ContinueNeedsASavedQuestAndKeepsTheSave()
    {
        Load("MainMenu");
        // Without a saved quest Continue is disabled, and a click leaves the menu in place.
        Assert.False(Btn("Continue").interactable);
        Click(Btn("Continue"));
        EngineHost.Step();
        Assert.Equal("MainMenu", Scene);

        AdinCube.Banner.Hide();
        PlayerPrefs.SetInt("CurrentQuest", 2);
        File.WriteAllText(SavePath, "inventory");
        Load("MainMenu");
        Click(Btn("Continue"));
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentQuest"));
        Assert.True(File.Exists(SavePath));
        Assert.False(AudioController.Instance.mainSource.isPlaying);
        Assert.True(AdinCube.Banner.IsShown);
        EngineHost.Step();
        Assert.Equal("Loading", Scene);
        Assert.Equal("SimpleGameLevel", SceneController.loadedLevelName);
    }

    [Fact]
    public void MenuPlaysItsMusic()
    {
        Load("MainMenu");
        var music = AudioController.Instance.mainSource;
        Assert.Equal("MenuMusic", music.clip.name);
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void NoAdsPurchaseIsDeclinedAndTheBuyButtonWorksAgain()
    {
        Load("MainMenu");
        Assert.Null(GameObject.Find("NoAdsPanel"));
        Click(Btn("NoAds"));
        var buy = Btn("BuyNoAds");
        Click(buy);
        // The button is locked while the purchase is pending; with no paying store set up, the
        // decline is logged within two frames and the button unlocks.
        Assert.False(buy.interactable);
        EngineHost.Step(2);
        Assert.True(Logged("declined"));
        Assert.True(buy.interactable);
        Assert.False(Settings.NoAds);
        Click(Btn("CloseNoAdsPanel"));
        Assert.Null(GameObject.Find("NoAdsPanel"));
    }

    // A store of the test's own that pays every purchase at once.
    class PayingStore : IPurchasingModule, IStoreController
    {
        IStoreListener listener;
        public ProductCollection products { get; private set; }

        public IStoreController CreateController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
            return this;
        }

        /// <summary>
        /// Every purchase goes straight to ProcessPurchase, with no pending or failed outcome.
        /// </summary>
        public void InitiatePurchase(Product product) => listener.ProcessPurchase(new PurchaseEventArgs(product));
        public void InitiatePurchase(string productId) => InitiatePurchase(products.WithID(productId));
    }

    [Fact]
    public void PaidNoAdsIsSavedHidesTheBannerAndStopsAds()
    {
        Load("MainMenu");
        Click(Btn("Play"));
        EngineHost.Step();
        // The loading scene's purchase listener is handed to the purchasing system together with
        // the paying store and the no-ads product.
        var store = Object.FindObjectOfType<MyPurchaseEvents>();
        UnityPurchasing.Initialize(store, ConfigurationBuilder.Instance(new PayingStore())
            .AddProduct(store.noAdsProductId, ProductType.NonConsumable));
        var loading = Fill();
        Assert.True(AdinCube.Banner.IsShown);

        // The loading screen's no-ads button buys at once: both flags are saved and the banner is
        // hidden.
        Click(loading.noAds.GetComponent<Button>());
        Assert.Equal(1, PlayerPrefs.GetInt("NoAds"));
        Assert.Equal(1, PlayerPrefs.GetInt("AdsPurchased"));
        Assert.False(AdinCube.Banner.IsShown);

        // Cleared so the interstitial check below sees only lines logged after the tap.
        EngineHost.Log.Clear();
        Tap(loading);
        EngineHost.Step();
        Assert.Equal("SimpleGameLevel", Scene);
        Assert.False(Logged("interstitial shown"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RateUsShowsFromTheFourthStartUntilRated()
    {
        for (int start = 1; start <= 3; start++)
        {
            Load("MainMenu");
            Assert.Null(GameObject.Find("RateUsAndroid"));
            // StartsCount goes up by one on each menu load; the first three loads show no rating
            // dialog.
            Assert.Equal(start, PlayerPrefs.GetInt("StartsCount"));
        }
        // Loads four to six show the dialog; after Later or Close it returns on the next start,
        // while Rate, clicked last, logs the market URL and sets Rated.
        foreach (var button in new[] { "LaterBtn", "CloseBtn", "RateBtn" })
        {
            Load("MainMenu");
            Assert.NotNull(GameObject.Find("RateUsAndroid"));
            Click(Btn(button));
            Assert.Null(GameObject.Find("RateUsAndroid"));
        }
        Assert.True(Logged("Application.OpenURL: market://details?id=" + Application.identifier));
        Assert.Equal(1, PlayerPrefs.GetInt("Rated"));
        Load("MainMenu");
        Assert.Null(GameObject.Find("RateUsAndroid"));
        // Rated stops the dialog but not the count: 3 + 3 + 1 loads give 7.
        Assert.Equal(7, PlayerPrefs.GetInt("StartsCount"));
    }

    [Fact]
    public void SdksStartWithTheMenu()
    {
        // A fresh app: Facebook not yet initialised, no ad left ready from an earlier run.
        typeof(FB).GetProperty(nameof(FB.IsInitialized)).SetValue(null, false);
        // Showing and closing both ads uses them up, so readiness at the end can come only from
        // the menu's own start-up.
        AdinCube.Interstitial.Show();
        AdinCube.Rewarded.Show();
        AdinCube.CloseShownAds();
        Assert.False(AdinCube.Interstitial.IsReady() || AdinCube.Rewarded.IsReady());

        Load("MainMenu");
        Assert.True(FB.IsInitialized);
        foreach (var line in new[] { "FB.Init", "FB.ActivateApp", "new com.unity3d.player.UnityPlayer",
                     "new com.flurry.android.FlurryAgent$Builder", "withLogEnabled", ".build",
                     "Android app key set", "iOS app key set", "user consent asked" })
            Assert.True(Logged(line), line);
        Assert.True(AdinCube.Interstitial.IsReady() && AdinCube.Rewarded.IsReady());

        // The next menu start finds Facebook ready and only activates the app.
        EngineHost.Log.Clear();
        Load("MainMenu");
        Assert.False(Logged("FB.Init"));
        Assert.True(Logged("FB.ActivateApp"));
    }

    [Fact]
    public void LoadingScreenFillsPulsesAndATapLoadsTheLevel()
    {
        Load("MainMenu");
        Click(Btn("Play"));
        EngineHost.Step();
        var loading = Object.FindObjectOfType<LoadingController>();
        Assert.Contains(loading.backGround.sprite, loading.images);
        Assert.True(Logged("AppsFlyer event: 1.0-fs0-launch-menu_main"));
        Assert.False(loading.noAds.activeSelf);
        Assert.False(loading.tapText.activeSelf);

        var bar = loading.progressImage;
        var steps = new List<float>();
        for (int i = 0; i < 3000 && bar.fillAmount < 1; i++)
        {
            float before = bar.fillAmount;
            EngineHost.Step();
            if (bar.fillAmount != before)
            {
                // The bar moves only on frames whose number is a multiple of 50.
                Assert.Equal(0, Time.frameCount % 50);
                steps.Add(bar.fillAmount - before);
            }
        }
        // More than one step size means the bar does not fill by a fixed amount each time.
        Assert.True(steps.Distinct().Count() > 1);
        EngineHost.Step();
        Assert.False(loading.progressBar.activeSelf);
        Assert.True(loading.noAds.activeSelf);

        var text = loading.tapText.GetComponent<Text>();
        var alphas = new List<float>();
        // Samples the tap text's alpha over 90 frames: it must dip below 0.1 and end at least 0.2
        // above that low, which a pulsing fade gives.
        for (int i = 0; i < 90; i++) { EngineHost.Step(); alphas.Add(text.color.a); }
        Assert.True(alphas.Min() < 0.1f && alphas.Last() > alphas.Min() + 0.2f);

        Assert.True(AdinCube.Banner.IsShown);
        Tap(loading);
        Assert.Equal("SimpleGameLevel", Scene);
        Assert.False(AdinCube.Banner.IsShown);
    }

    [Theory]
    [InlineData(1, false, 0, "1.0-fs1-launch-menu_main")]
    [InlineData(3, false, 1, "1.0-fs0-launch-menu_main")]
    [InlineData(1, true, 1, null)]
    public void LoadingLaunchEventAndNoAdsButtonFollowTheRules(int starts, bool fromGame, int noAds, string launchEvent)
    {
        PlayerPrefs.SetInt("StartsCount", starts);
        PlayerPrefs.SetInt("NoAds", noAds);
        // With fromGame set, as in the third row, no launch event is logged at all.
        SceneController.fromGame = fromGame;
        SceneController.LoadLoadingScene("MainMenu");
        EngineHost.Step();
        // Rows: one start gives the fs1 event, three starts the fs0 event.
        Assert.Equal(launchEvent != null, Logged("-launch-menu_main"));
        if (launchEvent != null) Assert.True(Logged("AppsFlyer event: " + launchEvent));

        var loading = Fill();
        // The no-ads button and its ad text show only when NoAds is 0.
        Assert.Equal(noAds == 0, loading.noAds.activeSelf);
        Assert.Equal(noAds == 0, loading.adText.activeSelf);
    }
}
