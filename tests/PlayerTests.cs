/*
 * Puts the player into SimpleGameLevel through Level, which sets the quest with hints marked seen,
 * or loads it bare when the tutorial is under test. Tests steer by holding CnInputManager axes for
 * spans of game time, clicking buttons and calling slot and press handlers directly, then read the
 * static player, inventory, tutorial and enemy references. Face stands the player before an object
 * looking at it, which lights its interact button; PickUp and ThrowAtWall build on it. Some tests
 * add their own items, crates, walls or a roof.
 */
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;
using Xunit;
using static SceneKit;

// The tutorial, walking, running and looking, targeting, the inventory, carrying and throwing, binoculars, the minimap.
public class PlayerTests : GameTest
{
    static GameObject Find(string name) => GameObject.Find(name);
    static Button Btn(string name) => Find(name).GetComponent<Button>();
    static Transform Player => PlayerController._playerTransform;
    static PlayerController PC => PlayerController._playerController;
    static FirstPersonController Fpc => PlayerController._firstPersonController;
    /// <summary>
    /// The camera is taken as the player's first child; pitch lives on it and yaw on the player.
    /// </summary>
    static Transform Cam => Player.GetChild(0);
    /// <summary>
    /// A pointer event whose only movement is a vertical delta of dy, the swipe length Swipe
    /// passes.
    /// </summary>
    static PointerEventData Ev(float dy = 0f) => new PointerEventData(null) { delta = new Vector2(0f, dy) };
    static UIInventorySlot Slot(int i) => Find("Inventory").transform.Find("Slot" + i).GetComponent<UIInventorySlot>();
    static void Axis(string axis, float v) => CnInputManager.SetAxis(axis, v);
    static GameObject Item(string name, float x) => LevelScene.AddItem(name, new Vector3(x, 0.15f, -5f));
    static GameObject InHands => PlayerController._objInHands;
    /// <summary>
    /// Slot item names in hierarchy order, the order the inventory shows, for example
    /// "MedKey,Apple,Battery".
    /// </summary>
    static string Shown() => string.Join(",", Find("Inventory").GetComponentsInChildren<UIInventorySlot>().Select(s => s._uiSlotItem._name));

    // Hints seen (as on a continue): the saved quest starts at once.
    static void Level(int quest = 0)
    {
        PlayerPrefs.SetInt("Tutorial", 2);
        PlayerPrefs.SetInt("CurrentQuest", quest);
        Load("SimpleGameLevel", 2);
    }

    // Stands 1.5 units before the target (facing +z), looking at it.
    static void Face(GameObject target)
    {
        Vector3 p = target.transform.position;
        Player.rotation = Quaternion.identity;
        // Height 0.75 is where the standing player rests, as the jump test checks after landing.
        Player.position = new Vector3(p.x, 0.75f, p.z - 1.5f);
        // Only the camera turns to the target, pitch included, so the body keeps facing +z.
        Cam.LookAt(p);
        EngineHost.Step(2);
    }

    /// <summary>
    /// Facing the item lights PushPull and its click takes the item; the extra frame lets the
    /// pick-up finish.
    /// </summary>
    static void PickUp(GameObject item) { Face(item); Click(Btn("PushPull")); EngineHost.Step(); }
    static void Move(string axis, float v, float seconds) { Axis(axis, v); EngineHost.RunSeconds(seconds); Axis(axis, 0f); }

    /// <summary>
    /// Pressing a slot and leaving it with a vertical delta drops its item only when the delta is
    /// large: 40 drops, 5 does not.
    /// </summary>
    static void Swipe(int slot, float dy) { Slot(slot).OnPointerDown(Ev()); Slot(slot).OnPointerExit(Ev(dy)); }

    /// <summary>
    /// Holding is timed in game seconds; throws treat 0.1 s as a short press and 0.8 s as a long
    /// one.
    /// </summary>
    static void Press(string button, float seconds)
    {
        var pr = Find(button).GetComponent<PressRelease>();
        pr.OnPointerDown(Ev());
        EngineHost.RunSeconds(seconds);
        pr.OnPointerUp(Ev());
    }
    // Picks up a crate (held by IK), looks ahead at a wall `wall` units on, throws by a `hold` s press.
    static GameObject ThrowAtWall(Vector3 at, float hold, float wall)
    {
        var box = LevelScene.AddMapObj("Crate", at);
        PickUp(box);
        EngineHost.Step();
        var anim = PC._animator;
        // The crate goes to the item place and the left hand is pulled onto its LeftHand point at
        // full IK weight.
        Assert.True(box.transform.parent == PC._itemPlace && anim.GetIKPositionWeight(AvatarIKGoal.LeftHand) == 1f);
        Assert.Equal(box.transform.Find("LeftHand").position, anim.GetIKPosition(AvatarIKGoal.LeftHand));
        // Level pitch makes the throw fly straight along +z toward the wall.
        Cam.localRotation = Quaternion.identity;
        // A 4 by 3 wall, 0.3 deep, set wall units ahead gives the crate a close surface to hit.
        Add<BoxCollider>(Obj("Wall")).size = new Vector3(4f, 3f, 0.3f);
        Find("Wall").transform.position = Player.position + new Vector3(0f, 0f, wall);
        Press("ThrowMapObj", hold);
        Assert.Null(box.transform.parent);
        return box;
    }

    [Fact]
    public void TutorialHintsLeadToTheFirstQuest()
    {
        // No tutorial pref is set here, so the hints run in order from the level start.
        Load("SimpleGameLevel");
        var t = Tutorial._tutorial;
        GameObject joy = t.joyHint.gameObject, cam = t.camMoveHint.gameObject;
        // Timeline: joystick hint by 3 s, camera hint 5.5 s after moving, then quest 0 and the
        // task-list hint 2.5 s after looking.
        EngineHost.RunSeconds(3f);
        Assert.True(joy.activeSelf);  // until the stick moves
        Move("Vertical", 0.3f, 2.5f);
        Assert.False(joy.activeSelf);
        EngineHost.RunSeconds(5.5f);
        Assert.True(cam.activeSelf);  // until the view moves
        Move("Horizontal_M", 0.5f, 2.5f);
        Assert.False(cam.activeSelf);
        EngineHost.RunSeconds(2.5f);
        Assert.True(QuestController.Instance._activeQuest.questNumber == 0 && t.taskListHint.gameObject.activeSelf);
        Assert.Equal(Constants.Quests[0].Objective, UIElementsController.Instance._taskText.text);
        Click(Btn("TaskBtn"));
        EngineHost.RunSeconds(4f);  // the first quest starts once: the closed hint stays closed
        Assert.True(!t.taskListHint.gameObject.activeSelf && UIElementsController.Instance.PopupText.text == "");
    }

    [Fact]
    public void PushPullHintUntilPressedAndSlotHintOnFirstPickUp()
    {
        Level();
        var t = Tutorial._tutorial;
        var a = Item("Apple", -12f);
        Face(a);  // a first pick-up target
        Assert.True(t.pushPullHint.activeSelf);
        Move("Horizontal_M", 50f, 0.05f);  // looking away hides it; it comes back
        Assert.False(t.pushPullHint.activeSelf);
        PickUp(a);
        Assert.True(!t.pushPullHint.activeSelf && t.invSlotHint.activeSelf);
        Slot(1).OnPointerClick(Ev());
        Assert.False(t.invSlotHint.activeSelf);
        PickUp(Item("Battery", -14f));
        Assert.False(t.pushPullHint.activeSelf || t.invSlotHint.activeSelf);  // not again
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void HearingHintOnRunOnlyWhereHearHintIsOne(int hearHint)
    {
        PlayerPrefs.SetInt("HearHint", hearHint);
        Level();
        var hint = Tutorial._tutorial.hearingHint;
        Click(Btn("TaskBtn"));  // closes the task hint
        // Full forward is a run, which is what can raise the hearing hint.
        Move("Vertical", 1f, 1f);  // runs, then stops
        Assert.Equal(hearHint == 1, hint.activeSelf);
        EngineHost.RunSeconds(4.5f);
        Assert.False(hint.activeSelf);
    }

    [Fact]
    public void WalkRunLookJumpAndSitButNotStandUnderARoof()
    {
        Level();
        int starts = 0, stops = 0;
        FirstPersonController.StartRun += () => starts++;
        FirstPersonController.StopRun += () => stops++;
        var anim = PC._animator;
        Move("Vertical", 0.5f, 1f);  // below _isWalkingLimit: walks
        float walked = Player.position.z;
        // Half stick for one second moves 1 to 1.5 units and raises no run.
        Assert.True(Fpc.M_IsWalking && starts == 0 && walked > 1f && walked < 1.5f);
        Assert.Equal(0.5f, anim.GetFloat("yAxis"));
        Axis("Horizontal", -0.3f);
        Move("Vertical", 1f, 1f);
        Axis("Horizontal", 0f);
        Assert.True(!Fpc.M_IsWalking && starts == 1 && Player.position.z - walked > 4f);
        Assert.Equal(1f, anim.GetFloat("yAxis"));
        Assert.Equal(-0.3f, anim.GetFloat("xAxis"));
        Axis("Horizontal_M", 1f);
        // A full horizontal look for one second turns the body 60°, and the strong downward look
        // is clamped at 60° pitch.
        Move("Vertical_M", -5f, 1f);
        Axis("Horizontal_M", 0f);
        Assert.Equal(1, stops);
        Assert.Equal(60f, Cam.localEulerAngles.x, 3);  // MouseLook.MaximumX holds the pitch
        Assert.Equal(60f, Player.eulerAngles.y, 3);
        Press("Jump", 0.1f);
        // A short jump press lifts the player above 1; one second later he is back at 0.75.
        Assert.True(Player.position.y > 1f);
        EngineHost.RunSeconds(1f);
        Assert.Equal(0.75f, Player.position.y, 3);
        Click(Btn("SitBtn"));
        // Sitting sets the Sit flag and lowers the controller from 1.5 to 0.8.
        Assert.True(anim.GetBool("Sit") && Fpc.GetCharacterController.height == 0.8f);
        var roof = Obj("Roof");
        // A 0.2-thick roof 0.7 above the player's centre leaves no room to stand, so the next
        // click keeps him seated; once the roof is gone a click stands him up.
        roof.transform.position = Player.position + Vector3.up * 0.7f;
        Add<BoxCollider>(roof).size = new Vector3(2f, 0.2f, 2f);
        EngineHost.Step();
        Click(Btn("SitBtn"));
        Assert.True(anim.GetBool("Sit"));
        Object.Destroy(roof);
        EngineHost.Step();
        Click(Btn("SitBtn"));
        Assert.True(!anim.GetBool("Sit") && Fpc.GetCharacterController.height == 1.5f);
    }

    [Theory]
    [InlineData("HouseDoor", "DoorInteract")]
    [InlineData("Gate/Right/FirstGateLock", "DoorInteract")]
    [InlineData("Note", "NoteBtn")]
    [InlineData("Binoculars", "BinocularsBtn")]
    [InlineData("MyDoor", "MyDoorButton")]  // on quest 4
    [InlineData("Globus", "GlobusBtn")]
    [InlineData("SecretQuest", "SecretQuestBtn")]
    [InlineData("Seller", "ShopButton")]
    [InlineData("DoorNextLevel", "DoorInteract")]
    public void LookingAtATargetLightsItsButton(string target, string button)
    {
        Level(target == "MyDoor" ? 4 : 0);
        var btn = UIElementsController.Instance._interactButtonsList.First(b => b.name == button);
        // A path with a slash is looked up under Gate: "Gate/Right/FirstGateLock" cut after five
        // characters gives "Right/FirstGateLock".
        Face(target.Contains("/") ? Find("Gate").transform.Find(target.Substring(5)).gameObject : Find(target));
        Assert.True(btn.gameObject.activeSelf && btn.interactable);
        Move("Horizontal_M", 50f, 0.05f);  // looks away
        Assert.False(btn.gameObject.activeSelf && btn.interactable);
    }

    [Theory]
    [InlineData("Apple", false)]
    [InlineData("Battery", false)]
    [InlineData("StickyBullet", false)]
    [InlineData("SoundTrap", false)]
    [InlineData("ElectroTrap", false)]
    [InlineData("IceTrap", false)]
    [InlineData("Apple", true)]
    public void StacksCountUpToTheLimitUnlessNoAds(string kind, bool noAds)
    {
        if (noAds) PlayerPrefs.SetInt("NoAds", 1);
        Level();
        GameObject last = null;
        // InventoryLimit + 1 pick-ups of one kind all stack in slot 1, so the last goes over the
        // limit.
        for (int i = 0; i <= Constants.InventoryLimit; i++)
            PickUp(last = Item(kind, -12f - i));
        // With NoAds the stack passes the limit by one and the last item leaves the world;
        // otherwise the count stops at the limit, the last item stays and the popup reports a full
        // inventory.
        Assert.Equal((Constants.InventoryLimit + (noAds ? 1 : 0)).ToString(), Slot(1).CollectableText.text);
        Assert.True(!Slot(2).gameObject.activeSelf && last.activeSelf == !noAds);
        Assert.Equal(!noAds, UIElementsController.Instance.PopupText.text == "Inventory is full");
    }

    [Fact]
    public void SlotClickTakesIntoHandsAndFastSwipeDrops()
    {
        Level();
        PickUp(Item("Apple", -12f));
        PickUp(Item("Apple", -13f));
        var key = Item("SilverKey", -14f);
        PickUp(key);
        Assert.Equal("2", Slot(1).CollectableText.text);
        Slot(1).OnPointerClick(Ev());
        var apple = InHands;
        Assert.True(apple.name == "Apple" && apple.activeSelf && apple.transform.parent == PC._itemPlace);
        Press("ThrowMapObj", 0.1f);  // thrown from the hands: one apple less
        Assert.True(apple.transform.parent == null && InHands == null);
        Assert.Equal("1", Slot(1).CollectableText.text);
        Swipe(2, 5f);  // a slow swipe keeps the key
        Assert.False(key.activeSelf);
        // A fast swipe drops the key; a second later it is back in the world, unparented, and its
        // slot is gone.
        Swipe(2, 40f);
        EngineHost.RunSeconds(1f);
        Assert.True(key.activeSelf && key.transform.parent == null && !Slot(2).gameObject.activeSelf);
        Assert.InRange(key.transform.position.z - Player.position.z, 0.5f, 1.5f);  // in front
    }

    [Fact]
    public void FreedSlotIsReusedAndTheSaveRebuildsTheShownOrder()
    {
        Level();
        // SilverKey fills slot 1, MedKey slot 2, the two apples slot 3; the swipe then frees slot
        // 1 for the battery.
        PickUp(Item("SilverKey", -14f));
        PickUp(Find("MedKey"));
        PickUp(Item("Apple", -12f));
        PickUp(Item("Apple", -13f));
        Swipe(1, 40f);
        PickUp(Item("Battery", -15f));
        Assert.Equal("Battery", Slot(1)._uiSlotItem._name);  // the freed slot, shown last
        Assert.Equal("MedKey,Apple,Battery", Shown());
        // The next level rebuilds the inventory from the save in the shown order, so MedKey is now
        // slot 1 and the apple stack slot 2.
        Load("Level_2", 2);
        Assert.Equal("MedKey,Apple,Battery", Shown());
        Assert.True(Slot(2).CollectableText.text == "2" && Inventory._inventory.Apples.Count == 2);
        Assert.Null(Find("MedKey"));  // the level's key is held, not in the world
        Slot(1).OnPointerClick(Ev());
        Assert.Equal("MedKey", InHands.name);
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(2, true)]
    [InlineData(3, false)]
    public void CarriedByIKThrownHardCallsTheNeighborFromQuestThreeInTheYard(int quest, bool yard)
    {
        Level(quest);
        // A long press against the wall 1.1 ahead gives noise 3; the crate starts at z 14.5 in the
        // yard rows and -5 otherwise.
        var box = ThrowAtWall(new Vector3(-18f, 0.25f, yard ? 14.5f : -5f), 0.8f, 1.1f);  // lands while the controller is off
        EngineHost.RunSeconds(0.3f);
        var enemy = EnemyController._enemyController;
        // Only the quest-3 yard row sends the enemy toward the noise, with a destination within
        // 0.3 of the crate's x.
        bool calls = quest == 3 && yard;
        Assert.True(box.GetComponent<MapObj>()._generatedNoise == 3 && OnYardDetection.onYard == yard);
        Assert.Equal(calls, enemy._state == EnemyState.MoveToNoise);
        Assert.Equal(calls, Mathf.Abs(enemy._agent.destination.x - box.transform.position.x) < 0.3f);
    }

    // A short press throws at 1 unit/s, a long one at throwForce; the impact's speed picks the noise.
    [Theory]
    [InlineData(0.1f, 8f, 1)]
    [InlineData(0.8f, 5f, 2)]
    [InlineData(0.8f, 8f, 3)]
    public void ThrowForceByPressLengthAndNoiseBySpeed(float hold, float force, int noise)
    {
        Level();
        PC.throwForce = force;
        var box = ThrowAtWall(new Vector3(-12f, 0.25f, -5f), hold, 1.1f);
        // The thrown speed must lie between 90% and 100% of the expected one: 0.9 to 1 for a short
        // press, 4.5 to 5 or 7.2 to 8 for long presses with force 5 or 8.
        Assert.InRange(box.GetComponent<Rigidbody>().velocity.z, 0.9f * (hold < 0.5f ? 1f : force), hold < 0.5f ? 1f : force);
        EngineHost.RunSeconds(0.5f);
        // Rows: an impact near 1 unit/s makes noise 1, near 5 makes 2, near 8 makes 3.
        Assert.Equal(noise, box.GetComponent<MapObj>()._generatedNoise);
    }

    [Fact]
    public void BinocularsToggleTheFixedZoomedView()
    {
        Level();
        var cam = Cam.GetComponent<Camera>();
        GameObject joystick = Find("Joystick"), view = UIElementsController.Instance.BinocularsView;
        Face(Find("Binoculars"));
        Click(Btn("BinocularsBtn"));
        EngineHost.Step(2);
        var toTarget = (Find("BinocularsTarget").transform.position - Cam.position).normalized;
        // Binoculars hide the joystick, show their view and narrow the field of view to 10°; look
        // input then leaves the camera on BinocularsTarget within 0.01.
        Assert.True(view.activeSelf && !joystick.activeSelf && cam.fieldOfView == 10f);
        Move("Horizontal_M", 5f, 0.1f);  // the view stays fixed on the target
        Assert.True(Vector3.Distance(toTarget, Cam.forward) < 0.01f);
        Click(Btn("BinocularsBtn"));
        EngineHost.Step();
        Assert.True(!view.activeSelf && joystick.activeSelf && cam.fieldOfView == 60f && Fpc.CanRotate);
        Vector3 from = Player.position;
        Move("Vertical", 0.5f, 1f);  // the view is back on the body's heading: he walks where he looks
        Vector3 walked = Player.position - from, look = Cam.forward;
        Assert.True(Vector3.Angle(new Vector3(walked.x, 0f, walked.z), new Vector3(look.x, 0f, look.z)) < 1f);
    }

    [Fact]
    public void MinimapFollowsFromAboveAndDropsInMarkedZones()
    {
        Level();
        var mm = Find("MiniMapCam").transform;
        Player.position = new Vector3(-12f, 0.75f, 42f);  // walks through the house's low room
        Axis("Vertical", 0.5f);
        EngineHost.RunSeconds(1f);
        Assert.Equal(Player.position + Vector3.up * 30f, mm.position);
        EngineHost.RunSeconds(2f);  // inside the zone
        // Zone or not, only the camera's height changes: 1.5 above the player inside a marked
        // zone, 30 outside.
        Assert.Equal(Player.position.y + 1.5f, mm.position.y, 3);
        EngineHost.RunSeconds(2f);  // out again
        Assert.Equal(Player.position.y + 30f, mm.position.y, 3);
    }
}
