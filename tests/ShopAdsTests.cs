/*
 * Checks the shop, ads, ad hints, game over, sound and small level parts by driving the real
 * scenes through Load, Click and EngineHost steps. Inventory contents are read as strings of name
 * plus count through Held. Ad and purchase outcomes are mostly read from EngineHost.Log lines
 * through Logged. OpenShop and StartQuest0 build the level state that several tests share, and
 * Reward clicks an ad button and steps twice, which in these tests is when the reward arrives. For
 * one test, PayingStore takes the place of the purchase flow so that a completed purchase can be
 * checked.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;
using CnControls;
using UnityEngine.Purchasing;

// The shop, ads, ad hints, game over, sound, small parts.
public class ShopAdsTests : GameTest
{
    static Button Btn(string name) => GameObject.Find(name).GetComponent<Button>();
    static string Popup => UIElementsController.Instance.PopupText.text;
    /// <summary>
    /// Apples held, counted from the inventory's apple list.
    /// </summary>
    static int Apples => Inventory._inventory.Apples.Count;
    static bool Logged(string part) => EngineHost.Log.Any(l => l.Contains(part));
    /// <summary>
    /// Each slot as its name followed by its count, so three apples read Apple3.
    /// </summary>
    static string[] Held() => Inventory._inventory._slotData._slots.Select(s => s._name + s.CollectableNumber).ToArray();

    static void StandAt(float x, float z)
    {
        PlayerController._playerTransform.position = new Vector3(x, 0.75f, z);
        EngineHost.Step(2);
    }

    // Stands at (x, z) and looks down at what lies 1.5 units ahead on the ground.
    static void LookDownAt(float x, float z)
    {
        StandAt(x, z);
        // A full downward axis held for 20 steps tilts the view to the ground ahead.
        CnInputManager.SetAxis("Vertical_M", -1f);
        EngineHost.Step(20);
        CnInputManager.SetAxis("Vertical_M", 0f);
        EngineHost.Step(1);
    }

    static ShopController OpenShop()
    {
        Load("SimpleGameLevel", 3);
        StandAt(-8f, 6f);                                   // facing the seller
        Click(UIElementsController.Instance._shopButton);
        return Object.FindObjectOfType<ShopController>();
    }

    /// <summary>
    /// The two steps after the click let the ad close and pay out.
    /// </summary>
    static void Reward(Button adButton) { Click(adButton); EngineHost.Step(2); }

    [Fact]
    public void SellerShopSellsForApplesAndRewardedAdGivesThree()
    {
        Load("SimpleGameLevel", 3);
        var shopButton = UIElementsController.Instance._shopButton;
        // The shop button stays hidden until the player stands by the seller.
        Assert.False(shopButton.gameObject.activeSelf);
        StandAt(-8f, 6f);
        Assert.True(shopButton.gameObject.activeSelf && shopButton.interactable);
        Click(shopButton);
        var shop = Object.FindObjectOfType<ShopController>();
        Assert.True(shop.ShopPanel.activeSelf);
        // The first item costs 2 apples.
        Assert.Equal("2", shop.PriceText.text);

        Click(shop.BuyButton);
        Assert.Equal("Not enough apples!", shop.MessageText.text);
        // The rewarded ad pauses the game (time scale 0); two steps later it has paid 3 apples and
        // logged its event.
        Click(shop.AdsButton);
        Assert.Equal(0f, Time.timeScale);
        EngineHost.Step(2);
        Assert.Equal(3, Apples);
        Assert.True(Logged("-ad_rewarded_show-ch1"));
        // Buying spends 2 of the 3 apples and puts a battery in the slot after the apple stack.
        Click(shop.BuyButton);
        Assert.Equal(new[] { "Apple1", "Battery1" }, Held());
        Assert.Equal("Item purchased", Popup);

        Click(shop.RightArrowButton);
        Assert.Equal("5", shop.PriceText.text);
        // The paid apple pack is declined here, so the apples stay at 1.
        Click(shop.AppleShopBtn);
        Click(shop.AppleBuyBtn);
        EngineHost.Step(2);
        Assert.True(Logged("purchase of apples_pack declined"));
        Assert.Equal(1, Apples);

        Load("Level_2", 3);                                 // no seller there: no shop button lights
        StandAt(-8f, 6f);
        Assert.False(UIElementsController.Instance._shopButton.gameObject.activeSelf);
    }

    [Theory]
    [InlineData(1, "StickyGun0", 0)]
    [InlineData(2, "StickyBullet1", 4)]
    [InlineData(3, "SoundTrap1", 2)]
    public void ShopItemsCostTheirPrice(int index, string item, int applesLeft)
    {
        var shop = OpenShop();
        Reward(shop.AdsButton);
        Reward(shop.AdsButton);                            // 3 + 2: the cap stops the third apple
        Assert.Equal(5, Apples);
        // The right-arrow clicks pick the item at index; at 5 apples the gun costs 5 and leaves 0,
        // a bullet costs 1 and leaves 4, the sound trap costs 3 and leaves 2.
        for (int i = 0; i < index; i++) Click(shop.RightArrowButton);
        Click(shop.BuyButton);
        Assert.Equal(applesLeft, Apples);
        Assert.Contains(item, Held());
    }

    [Fact]
    public void ShopKeepsCapsAndArrowBounds()
    {
        var shop = OpenShop();
        Reward(shop.AdsButton);
        Reward(shop.AdsButton);
        // The second reward hits the cap of 5 and reports a full inventory.
        Assert.Equal("Inventory is full", Popup);
        Click(shop.RightArrowButton);
        Click(shop.RightArrowButton);                      // sticky bullets, 1 apple each
        // Five bullets at 1 apple each spend all 5 apples.
        for (int i = 0; i < 5; i++) Click(shop.BuyButton);
        EngineHost.Step(1);
        Assert.Equal(new[] { "StickyBullet5" }, Held());   // the apple slot went with the last apple

        // A new ad pays 3 apples into a fresh slot after the bullets.
        Reward(shop.AdsButton);
        Click(shop.BuyButton);                             // a full stack refuses, the apples stay
        Assert.Equal("Inventory is full", Popup);
        Assert.Equal(new[] { "StickyBullet5", "Apple3" }, Held());

        PlayerPrefs.SetInt("NoAds", 1);                    // no caps with NoAds
        // With NoAds the sixth bullet is bought (3 apples down to 2), and two ads add 3 each: 2 +
        // 3 + 3 = 8, over the cap of 5.
        Click(shop.BuyButton);
        Reward(shop.AdsButton);
        Reward(shop.AdsButton);
        Assert.Equal(new[] { "StickyBullet6", "Apple8" }, Held());

        // Three right clicks reach the item priced 3, while five left clicks stop at the first
        // item, priced 2, with the list scrolled back to x 0.
        for (int i = 0; i < 3; i++) Click(shop.RightArrowButton);
        Assert.Equal("3", shop.PriceText.text);
        for (int i = 0; i < 5; i++) Click(shop.LeftArrowButton);
        Assert.Equal("2", shop.PriceText.text);
        Assert.Equal(0f, shop.Content.anchoredPosition.x);
    }

    [Fact]
    public void InterstitialAtLevelStartPausesUntilClosed()
    {
        // Entering the level not from a game shows an interstitial at start.
        SceneController.fromGame = false;
        Load("SimpleGameLevel");
        // While the interstitial shows, time and audio are paused; one step later both are back to
        // 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(Logged("-ad_inter_show-ch1"));
        EngineHost.Step(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void NoInterstitialFromGameOrWithNoAds(bool fromGame, bool noAds)
    {
        PlayerPrefs.SetInt("NoAds", noAds ? 1 : 0);
        SceneController.fromGame = fromGame;
        Load("SimpleGameLevel");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Logged("interstitial shown"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BannerShowsAndSendsItsEventsUnlessNoAds(bool noAds)
    {
        // Starts from a hidden banner.
        AdinCube.Banner.Hide();
        PlayerPrefs.SetInt("NoAds", noAds ? 1 : 0);
        Load("MainMenu");
        // Play goes to the loading screen, where the banner shows and a simulated click sends its
        // press event.
        Click(Btn("Play"));
        AdinCube.Banner.Click();
        Assert.Equal(!noAds, Logged("banner shown"));
        Assert.Equal(!noAds, Logged("-ad_load_show-loading_screen"));
        Assert.Equal(!noAds, Logged("-ad_load_press-loading_screen"));
    }

    /// <summary>
    /// Whether the object's blink animation flag is on.
    /// </summary>
    static bool Blinks(GameObject go) => go.GetComponent<Animator>().GetBool("Blinked");

    static AdHintsController StartQuest0()
    {
        // Tutorial done and fromGame set, so the level starts at quest 0 with no interstitial.
        PlayerPrefs.SetInt("Tutorial", 2);
        SceneController.fromGame = true;
        Load("SimpleGameLevel", 3);
        Assert.Equal(0, QuestController.Instance._activeQuest.questNumber);
        Click(Btn("TaskBtn"));
        return AdHintsController.Instance;
    }

    [Fact]
    public void WatchedHintAdBlinksTheQuestObjectUntilPickedUp()
    {
        var hints = StartQuest0();
        // The hint ad makes the quest's box blink.
        Click(Btn("HintBtn"));
        EngineHost.Step(2);
        Assert.True(Blinks(hints.Box));

        LookDownAt(8f, 4.5f);                               // the box lies ahead
        Assert.Same(hints.Box, PlayerRaycaster._findedItem);
        // Taking the box into the hands stops its blink.
        Click(Btn("PushPull"));
        EngineHost.Step(1);
        Assert.Same(hints.Box, PlayerController._objInHands);
        Assert.False(Blinks(hints.Box));
    }

    [Fact]
    public void RewardGoesOnlyToItsOwnState()
    {
        var hints = StartQuest0();
        // The seller stands by (-8, 6), as in OpenShop.
        StandAt(-8f, 6f);
        Click(UIElementsController.Instance._shopButton);
        var shop = Object.FindObjectOfType<ShopController>();
        Reward(shop.AdsButton);                            // the shop's ad: apples, no hint
        Assert.Equal(3, Apples);
        Assert.False(Blinks(hints.Box));
        Reward(Btn("HintBtn"));                            // the hint's ad: a hint, no apples
        Assert.True(Blinks(hints.Box));
        Assert.Equal(3, Apples);
    }

    [Fact]
    public void EventDoorEndsTheChapterWithVideoAndToMenu()
    {
        // fromGame is set, so no interstitial pauses the start.
        SceneController.fromGame = true;
        Load("SimpleGameLevel", 3);
        var over = Object.FindObjectOfType<GameOverHelper>();
        StandAt(0f, 53.5f);                                 // facing the event door
        Click(Btn("DoorInteract"));
        // The event door marks the chapter complete and logs the finish event at once, but the
        // promo and its video show only after about 5.5 s.
        EngineHost.Step(1);
        Assert.True(PlayerController._playerController.chapterComplete);
        Assert.True(Logged("-fs0-chapter_finish-ch1"));
        Assert.False(over.crosspromo.activeSelf);
        EngineHost.RunSeconds(5.5f);
        Assert.True(over.crosspromo.activeSelf && over.Video.isPlaying);
        Assert.Equal(Color.white, over.VideoImage.color);

        // The promo's link button logs the URL it opens.
        Click(over.FacebookButton);
        Assert.True(Logged("OpenURL: " + over.FBLink));
        // To menu shows an interstitial, and two steps later the menu is active.
        Click(over.ToMenu);
        Assert.True(Logged("interstitial shown"));
        EngineHost.Step(2);
        Assert.Equal("MainMenu", SceneController.ActiveSceneName());
    }

    [Fact]
    public void SoundsShareTwoSourcesAndStaySilentWhenOff()
    {
        Load("MainMenu");
        var audio = AudioController.Instance;
        Assert.Equal("MenuMusic", audio.mainSource.clip.name);
        PlayerPrefs.SetInt("Tutorial", 2);
        Load("SimpleGameLevel", 3);
        Assert.Equal("DayMusic", audio.mainSource.clip.name);
        // The door sound plays on the first source, the button and trap sounds on the second.
        var first = audio.SoundSources[0];
        var second = audio.SoundSources[1];

        LevelScene.AddDoor("TestDoor", new Vector3(0f, 1f, 1.5f));
        EngineHost.Step(2);
        Click(Btn("DoorInteract"));                          // the door's sound
        Assert.True(first.isPlaying);
        Assert.False(second.isPlaying);
        Click(Btn("TaskBtn"));
        Click(Btn("CloseTaskPanel"));                        // the button's sound, on the second source
        Assert.True(second.isPlaying);

        // 2 s lets both sources finish.
        EngineHost.RunSeconds(2f);
        // A trap sound leaves the first source idle.
        audio.PlayTrapSound(AudioClip.Create("Warning", 0.5f));
        audio.PlayTrapSound(AudioClip.Create("Effect", 3f));  // dropped: the second source is busy
        Assert.False(first.isPlaying);
        // After 1 s the 0.5 s warning is over and the 3 s effect never started, so the second
        // source is quiet.
        EngineHost.RunSeconds(1f);
        Assert.False(second.isPlaying);

        // With Sounds at 0, neither the door nor the trap makes a sound.
        PlayerPrefs.SetInt("Sounds", 0);
        Click(Btn("DoorInteract"));
        audio.PlayTrapSound(AudioClip.Create("Warning", 0.5f));
        Assert.False(first.isPlaying || second.isPlaying);
    }

    [Fact]
    public void SmallPartsInTheLevel()
    {
        SceneController.fromGame = true;
        Load("SimpleGameLevel", 3);
        // Without the house bundle file, the level logs a failed bundle load.
        Assert.True(Logged("Failed to load AssetBundle!"));
        // The spawner's apple starts hidden.
        var apple = Object.FindObjectOfType<SpawnerWithDelay>().spawnObject;
        Assert.False(apple.activeSelf);
        var fly = GameObject.Find("Fly").transform;
        Vector3 step = fly.position;
        EngineHost.Step(10);
        Assert.Equal(0.5f, (fly.position - step).magnitude, 3);   // 0.05 a physics step, level
        Assert.Equal(step.y, fly.position.y);
        StandAt(0f, -18f);
        CnInputManager.SetAxis("Vertical", -0.5f);          // back into the map limits
        EngineHost.RunSeconds(2f);
        CnInputManager.SetAxis("Vertical", 0f);
        Assert.Equal("I have to go the other way!!!", Popup);

        LevelScene.AddApple(new Vector3(-12f, 0.15f, 6f));
        LookDownAt(-12f, 4.5f);                             // an apple lies ahead: pick it up
        Click(Btn("PushPull"));
        var hint = Tutorial._tutorial.invSlotHint;          // a first pick-up's slot hint: a tap hides it
        Assert.True(hint.activeSelf);
        hint.GetComponent<HideUIPanel>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Assert.False(hint.activeSelf);
        StandAt(8f, 4.5f);                                  // the box: take it and throw it
        Click(Btn("PushPull"));
        var box = PlayerController._objInHands;
        // Held for 0.8 s and then released, the throw button sends the box off at more than 1 unit
        // per second.
        var press = GameObject.Find("ThrowMapObj").GetComponent<PressRelease>();
        press.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
        EngineHost.RunSeconds(0.8f);
        press.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null));
        EngineHost.Step(1);
        float speed = box.GetComponent<Rigidbody>().velocity.magnitude;
        Assert.True(speed > 1f);
        // VelocityMeter's reading matches the rigidbody's speed to 3 places.
        Assert.Equal(speed, box.GetComponent<VelocityMeter>()._velocity, 3);

        EngineHost.RunSeconds(25f);                         // its delay: 30 to 60 s
        Assert.False(apple.activeSelf);
        // After 58 s in all, the apple has spawned.
        EngineHost.RunSeconds(33f);
        Assert.True(apple.activeSelf);

        // An empty file at the bundle path is enough to stop the failure log; the file is deleted
        // even if a load throws.
        var bundle = System.IO.Path.Combine(Application.dataPath, "AssetBundles/nhouse.house");
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(bundle));
        System.IO.File.WriteAllText(bundle, "");            // the house's bundle is there: each load of
        EngineHost.Log.Clear();                             // the level loads it again
        try { Load("SimpleGameLevel"); Load("SimpleGameLevel"); }
        finally { System.IO.File.Delete(bundle); }
        Assert.False(Logged("Failed to load AssetBundle!"));
    }

    [Fact]
    public void CoolShotOnItsOwn()
    {
        var shooter = Obj("Shooter");
        shooter.transform.position = new Vector3(1f, 2f, 3f);
        // CoolShot on a bare object: a Shot message spawns one clone with a BoxCollider2D at the
        // shooter's position.
        shooter.AddComponent<CoolShot>();
        EngineHost.Step(1);
        shooter.SendMessage("Shot");
        var shot = Object.FindObjectsOfType<BoxCollider2D>().Single(c => c.name.EndsWith("(Clone)"));
        Assert.Equal(shooter.transform.position, shot.transform.position);
        Assert.True(shot.enabled);
        // The clone's collider is on for one step only, and one step later no BoxCollider2D is
        // left.
        EngineHost.Step(1);
        Assert.False(shot.enabled);
        EngineHost.Step(1);
        Assert.Empty(Object.FindObjectsOfType<BoxCollider2D>());  // neither the template nor the shot stays
    }

    // A store that pays (tests only): the purchase goes straight to the listener.
    class PayingStore : IPurchasingModule, IStoreController
    {
        /// <summary>
        /// Set by CreateController; every purchase is passed to it.
        /// </summary>
        IStoreListener listener;
        public ProductCollection products { get; private set; }
        public IStoreController CreateController(IStoreListener l, ProductCollection p) { listener = l; products = p; return this; }
        /// <summary>
        /// A purchase completes at once as a success, with no store in between.
        /// </summary>
        public void InitiatePurchase(Product p) => listener.ProcessPurchase(new PurchaseEventArgs(p));
        public void InitiatePurchase(string id) => InitiatePurchase(products.WithID(id));
    }

    [Fact]
    public void PaidApplesStayWithinTheCap()
    {
        var shop = OpenShop();
        Reward(shop.AdsButton);
        // With the paying store, the apple pack purchase goes through.
        UnityPurchasing.Initialize(Object.FindObjectOfType<MyPurchaseEvents>(),
            ConfigurationBuilder.Instance(new PayingStore()).AddProduct("apples_pack", ProductType.Consumable));
        Click(shop.AppleShopBtn);
        Click(shop.AppleBuyBtn);
        // Paid apples stop at the cap: the pack on top of the ad's 3 leaves 5, and the
        // full-inventory popup shows.
        Assert.Equal(5, Apples);
        Assert.Equal("Inventory is full", Popup);
    }
}
