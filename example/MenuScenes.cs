// The builders of the menu scenes ("MainMenu", "Loading"): just the objects the scenes' scripts look up
// by name or through their fields, with the buttons the scenes wire bound to their handlers.
using System;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

public static class MenuScenes
{
    public static void Register()
    {
        EngineHost.RegisterScene("MainMenu", BuildMainMenu);
        EngineHost.RegisterScene("Loading", BuildLoading);
    }

    // The menu's managers that keep themselves across scenes (AudioController, AdsManager, FlurryManager,
    // MyPurchaseEvents), each added only when none is alive: for a later scene started directly.
    public static void EnsurePersistentManagers()
    {
        if (AudioController.Instance == null) AddAudioController();
        if (AdsManager.Instance == null) Add<AdsManager>(Obj("AdsManager"));
        if (UnityEngine.Object.FindObjectOfType<FlurryManager>() == null) AddFlurry();
        if (UnityEngine.Object.FindObjectOfType<MyPurchaseEvents>() == null) Add<MyPurchaseEvents>(Obj("MyPurchaseEvents"));
    }

    // MainMenu: the menu scene holds the kept managers itself (their singletons drop duplicates),
    // FacebookManager, RateUSController with its popup, and MainMenu with the buttons it finds.
    static void BuildMainMenu()
    {
        AddAudioController();
        Add<AdsManager>(Obj("AdsManager"));
        Add<FacebookManager>(Obj("FacebookManager"));
        AddFlurry();
        Add<MyPurchaseEvents>(Obj("MyPurchaseEvents"));

        var canvas = UIObj("Canvas");
        Add<MainMenu>(canvas);
        UIButton("Play", canvas.transform);        // MainMenu.Start binds Play, Continue and NoAds
        UIButton("Continue", canvas.transform);
        UIButton("NoAds", canvas.transform);

        // NoAdsPanel: MainMenu hides it and its NoAds button opens it; its buy button buys no-ads.
        var noAdsPanel = UIImage("NoAdsPanel", canvas.transform).gameObject;
        var buy = UIButton("BuyNoAds", noAdsPanel.transform);
        var buyNoAds = Add<MyPurchaseEventsFromLoading>(buy.gameObject);
        buy.onClick.AddListener(buyNoAds.BuyNoAds);
        UIButton("CloseNoAdsPanel", noAdsPanel.transform, () => noAdsPanel.SetActive(false));

        // The rate-us popup: RateUSController.Awake finds it and its three buttons and binds them.
        var rateUs = UIImage("RateUsAndroid", canvas.transform).gameObject;
        UIText("RateText", rateUs.transform, "Do you like the game? Rate us!");
        UIButton("RateBtn", rateUs.transform);
        UIButton("LaterBtn", rateUs.transform);
        UIButton("CloseBtn", rateUs.transform);
        Add<RateUSController>(Obj("RateUSController"));
    }

    // Loading: LoadingController finds its UI by name; the NoAds button buys no-ads through
    // MyPurchaseEventsFromLoading; TapPanel takes the tap.
    static void BuildLoading()
    {
        EnsurePersistentManagers();

        var canvas = UIObj("Canvas");
        UIImage("BackgroundImage", canvas.transform);
        var bar = UIImage("ProgressBar", canvas.transform);
        UIImage("Progress", bar.transform);
        UIText("TapText", canvas.transform, "Tap to continue");
        var tap = UIImage("TapPanel", canvas.transform).gameObject;
        Add<TapPanel>(tap);
        var noAds = UIButton("NoAds", canvas.transform);
        var buyNoAds = Add<MyPurchaseEventsFromLoading>(noAds.gameObject);
        noAds.onClick.AddListener(buyNoAds.BuyNoAds);
        UIText("AdText", canvas.transform, "Remove ads");

        var loading = Add<LoadingController>(Obj("LoadingController"));
        for (int i = 1; i <= 3; i++)
            loading.images.Add(BlankSprite("Sprites/LoadingBackground" + i));
    }

    static void AddAudioController()
    {
        // A new AudioController's Start fills Constants.AudioClips again: with none alive, the
        // table is left from an earlier run (EngineHost.Reset) and is cleared.
        if (AudioController.Instance == null) Constants.AudioClips.Clear();

        var go = Obj("AudioController");
        var audio = Add<AudioController>(go);
        audio.mainSource = Add<AudioSource>(Obj("Music", go.transform));
        audio.mainSource.loop = true;                // the music source loops, as the scene sets it
        audio.SoundSources = new[]
        {
            Add<AudioSource>(Obj("Sound1", go.transform)),
            Add<AudioSource>(Obj("Sound2", go.transform))
        };
        // Music by GameState: Menu, Day, Night, HouseNight.
        audio.mainSounds = new[] { Clip("MenuMusic"), Clip("DayMusic"), Clip("NightMusic"), Clip("HouseNightMusic") };
        // Effects named after the Clips members (None gets its own entry in Start), half a second each.
        var names = Enum.GetNames(typeof(Clips));
        var clips = new System.Collections.Generic.List<AudioClip>();
        foreach (var n in names)
            if (n != nameof(Clips.None)) clips.Add(AudioClip.Create(n, 0.5f));
        audio.clips = clips.ToArray();
    }

    static void AddFlurry()
    {
        var flurry = Add<FlurryManager>(Obj("FlurryManager"));
        flurry.flurryID = "YOUR_FLURRY_ID";
    }
}
