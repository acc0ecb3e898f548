using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

// Weapons, bullets, traps, broken glass, the electronic lock, the apple spawner: driven as a player does.
public class WeaponTests : GameTest
{
    /// <summary>
    /// Finds the button by its object name on every call; GameObject.Find only returns active
    /// objects, so the button must be showing when a test clicks it.
    /// </summary>
    static Button Btn(string name) => GameObject.Find(name).GetComponent<Button>();
    /// <summary>
    /// Reads the current popup message; tests compare it to "" to check that no message was shown.
    /// </summary>
    static string Popup => GameObject.Find("PopupText").GetComponent<Text>().text;
    /// <summary>
    /// Index 0 is checked as the gun charge sound and index 1 as the trap warning signal in the
    /// tests below.
    /// </summary>
    static AudioSource Sfx(int i) => AudioController.Instance.SoundSources[i];
    /// <summary>
    /// Counts every live Bullet in the scene, so a bullet that hit something and was removed no
    /// longer counts.
    /// </summary>
    static int Bullets => Object.FindObjectsOfType<Bullet>().Length;
    static void Fire() => Click(Btn("FireBtn"));

    // Turns the view with the touch pad until the camera points at p.
    static void LookAt(Vector3 p)
    {
        var cam = Camera.main.transform;
        // Each of the 45 frames turns by an amount that follows the remaining angle: the error is
        // halved and clamped to [-1, 1]. A target 30° off therefore turns at full rate, and one 1°
        // off turns at 0.5, so the view settles instead of overshooting.
        for (int i = 0; i < 45; i++)
        {
            Vector3 d = p - cam.position;
            // Heading 0 faces +z, so Atan2(x, z) gives the target heading. DeltaAngle wraps the
            // gap into [-180, 180] so the turn takes the short way round.
            float yaw = Mathf.DeltaAngle(cam.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
            // A target below the camera gives a positive desired x angle (pitch down). The result
            // is current pitch minus desired pitch, e.g. looking level at a target 20° down gives
            // -20 and a clamped -1.
            float pitch = Mathf.DeltaAngle(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, cam.localEulerAngles.x);
            CnInputManager.SetAxis("Horizontal_M", Mathf.Clamp(yaw / 2f, -1f, 1f));
            CnInputManager.SetAxis("Vertical_M", Mathf.Clamp(pitch / 2f, -1f, 1f));
            EngineHost.Step();
        }
        // The axes are cleared so the camera stops turning during the frames the caller runs next.
        CnInputManager.SetAxis("Horizontal_M", 0f);
        CnInputManager.SetAxis("Vertical_M", 0f);
    }

    // Looks at the item and takes it with PushPull.
    static void PickUp(GameObject item)
    {
        LookAt(item.transform.position);
        Click(Btn("PushPull"));
        EngineHost.Step();
    }

    static void PickUp(params string[] names)
    {
        // Each item is spawned 1.2 ahead of the player and 0.6 lower, then looked at and taken.
        // Afterwards the view is turned back to level straight ahead, so later shots and throws go
        // along the player's forward axis.
        foreach (var n in names) PickUp(LevelScene.AddItem(n, PlayerController._playerTransform.position + new Vector3(0f, -0.6f, 1.2f)));
        LookAt(Camera.main.transform.position + PlayerController._playerTransform.forward * 10f);
    }

    /// <summary>
    /// Returns null when no active slot holds the name; tests use this to check that the last unit
    /// of a stack was used up.
    /// </summary>
    static UIInventorySlot Slot(string name) =>
        Inventory._inventory._uiSlots.FirstOrDefault(s => s.gameObject.activeSelf && s._uiSlotItem?._name == name);

    static GameObject Hold(string name)
    {
        // Selecting the slot puts the item into the hands; one frame is stepped before reading
        // _objInHands.
        Slot(name).OnPointerClick(null);
        EngineHost.Step();
        return PlayerController._objInHands;
    }

    /// <summary>
    /// The hold time sets the throw: the tests use 0.1 s for a short toss at the feet and 0.6 s for
    /// a hard, fast throw.
    /// </summary>
    static void Throw(float hold)
    {
        var pr = Btn("ThrowMapObj").GetComponent<PressRelease>();
        pr.OnPointerDown(null);
        EngineHost.RunSeconds(hold);
        pr.OnPointerUp(null);
    }

    static void Walk(float v, float seconds)
    {
        // The walk axis is reset afterwards so the player stops; a negative v walks backwards.
        CnInputManager.SetAxis("Vertical", v);
        EngineHost.RunSeconds(seconds);
        CnInputManager.SetAxis("Vertical", 0f);
    }

    // Chapter 2, the player at `at`: the electronic lock is on, the neighbor hears noises.
    static void Night(Vector3 at)
    {
        // These prefs are written before Load so that the level starts in chapter 2 at that quest.
        // The 8 seconds that follow let the level finish starting up before the neighbor and
        // player are moved.
        PlayerPrefs.SetInt("Tutorial", 2);
        PlayerPrefs.SetInt("currentChapter", 2);
        PlayerPrefs.SetInt("CurrentQuest", 5);
        Load("SimpleGameLevel");
        EngineHost.RunSeconds(8f);
        GameObject.Find("Neighbor").transform.position = new Vector3(-30f, 0f, -30f);   // out of sight
        PlayerController._playerTransform.position = at;
        PlayerController._playerTransform.rotation = Quaternion.identity;
        EngineHost.Step(2);
    }

    [Fact]
    public void BlasterEmptiesItsMagazineThenRechargesFromABattery()
    {
        Load("SimpleGameLevel", 5);
        PickUp("Blaster", "Battery", "Battery");
        Hold("Blaster");
        // Each shot waits 2.1 s first, and the count is taken just before firing, so each shot
        // must add exactly one bullet whatever earlier bullets did.
        for (int i = 0; i < Constants.BlasterMagazine; i++)
        {
            EngineHost.RunSeconds(2.1f);
            int before = Bullets;
            Fire();
            EngineHost.Step();
            Assert.Equal(before + 1, Bullets);
        }
        EngineHost.RunSeconds(2.1f);
        Fire();
        EngineHost.Step();
        // With the magazine empty, a press spends a battery and fires nothing: the stack drops
        // from 2 to 1 and the charge sound starts.
        Assert.Equal(0, Bullets);                         // the empty blaster takes a battery instead
        Assert.Equal("1", Slot("Battery").CollectableText.text);
        Assert.True(Sfx(0).isPlaying);                    // the charge sound
        EngineHost.RunSeconds(0.5f);
        // This press comes 0.5 s into the charge; the battery count checked below shows it did not
        // spend the second battery.
        Fire();                                           // while it charges: no other battery
        EngineHost.RunSeconds(0.7f);
        // About 1.2 s after the charge began, the gun fires again, and the battery stack is still
        // 1.
        Fire();
        EngineHost.Step();
        Assert.Equal(1, Bullets);
        Assert.Equal("1", Slot("Battery").CollectableText.text);
    }

    [Theory]
    [InlineData("Blaster", "BlasterShots")]
    [InlineData("Shocker", "ShockerShots")]
    public void EmptyGunWithoutBatteryNeitherFiresNorCharges(string gun, string savedShots)
    {
        // The saved shot count is zeroed before Load so the gun comes into the level already
        // empty.
        PlayerPrefs.SetInt(savedShots, 0);
        Load("SimpleGameLevel", 5);
        PickUp(gun);
        Hold(gun);
        EngineHost.RunSeconds(2.1f);
        Fire();
        EngineHost.RunSeconds(1.2f);
        Fire();
        EngineHost.Step();
        Assert.Equal(0, Bullets);
        Assert.False(Sfx(0).isPlaying);
        // Both presses must fail quietly: no bullet, no charge sound and no logged error.
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Error"));
    }

    [Theory]
    [InlineData("Blaster", "Neighbor")]
    [InlineData("Shocker", "Neighbor")]
    [InlineData("Blaster", "Cop")]
    [InlineData("Shocker", "Cop")]
    public void BulletsFreezeOrShockNeighborAndCop(string gun, string target)
    {
        Load("SimpleGameLevel", 5);
        PickUp(gun);
        Hold(gun);
        EngineHost.RunSeconds(2.1f);
        var who = GameObject.Find(target);
        who.transform.position = new Vector3(0f, 0f, 4f);   // in the line of fire
        Fire();
        EngineHost.RunSeconds(0.5f);
        var anim = who.GetComponent<Animator>();
        bool shock = gun == "Shocker";
        // A shock bullet sets Shock and keeps the animator running. A blaster bullet leaves Shock
        // false and disables the animator, which is the freeze. In both cases the bullet is gone
        // after the hit.
        Assert.Equal(shock, anim.GetBool("Shock"));
        Assert.Equal(shock, anim.enabled);                // frozen: the animation stops
        Assert.StartsWith(target == "Cop" ? "Policeman will be paralyzed" : "Neighbor will be paralyzed", Popup);
        Assert.Equal(0, Bullets);
    }

    [Fact]
    public void StickyGunShootsStickyBulletsFromTheInventory()
    {
        Load("SimpleGameLevel", 5);
        PickUp("StickyGun", "StickyBullet", "StickyBullet");
        Hold("StickyGun");
        // The 0.6 s waits space the shots apart so each press fires.
        EngineHost.RunSeconds(0.6f);
        Fire();
        EngineHost.Step();
        Assert.Equal("1", Slot("StickyBullet").CollectableText.text);
        // Single fails unless the fired bullet is the only StickyBullet item in the scene. Its z
        // speed above 10 shows it flew forward along the reset view.
        var shot = Object.FindObjectsOfType<InventoryItem>().Single(x => x._name == "StickyBullet");
        Assert.True(shot.GetComponent<Rigidbody>().velocity.z > 10f);
        EngineHost.RunSeconds(0.6f);
        Fire();
        EngineHost.RunSeconds(0.6f);
        // Two shots empty the two-bullet stack, so the slot is gone and the third press has
        // nothing to fire.
        Assert.Null(Slot("StickyBullet"));
        Fire();                                           // none left: nothing more flies
        EngineHost.Step();
        Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Error"));
    }

    [Fact]
    public void ThrownElectroTrapArmsWarnsThenShocksThePlayer()
    {
        Load("SimpleGameLevel", 5);
        PickUp("ElectroTrap");
        var trap = Hold("ElectroTrap").GetComponent<Trap>();
        var anim = trap.GetComponent<Animator>();
        Throw(0.1f);
        // The timeline after the toss is checked in steps: at 1.8 s the trap is still inactive
        // with no warning, by 2.3 s it warns silently, and by 3.3 s it has shocked the player and
        // discharged. After workTime the block panel is off and the trap is inactive again.
        EngineHost.RunSeconds(1.8f);
        Assert.Equal(TrapStatus.notActive, trap.trapStatus);
        Assert.False(anim.GetBool("Warning"));
        EngineHost.RunSeconds(0.5f);
        Assert.True(anim.GetBool("Warning"));
        Assert.True(Sfx(1).isPlaying);                    // the warning signal
        Assert.Equal("", Popup);
        EngineHost.RunSeconds(1f);
        Assert.Equal("You are paralyzed", Popup);
        Assert.True(UIElementsController.Instance.uiBlockPanel.activeSelf);
        Assert.Equal(TrapChargeStatus.discharged, trap.trapChargeStatus);
        EngineHost.RunSeconds(trap.workTime);
        Assert.False(UIElementsController.Instance.uiBlockPanel.activeSelf);
        Assert.Equal(TrapStatus.notActive, trap.trapStatus);
    }

    // Throws the trap hard ahead, steps back out of its radius and takes the shocker.
    static Trap ThrowAway(string trapName)
    {
        var trap = Hold(trapName).GetComponent<Trap>();
        Throw(0.6f);
        // Walking back for half a second puts the player outside the trap's radius. The 2.1 s wait
        // matches the delay the other tests give a gun before its first shot.
        Walk(-1f, 0.5f);
        Hold("Shocker");
        EngineHost.RunSeconds(2.1f);
        return trap;
    }

    [Theory]
    [InlineData("ElectroTrap", TrapChargeStatus.doublePower, 4.5f)]
    [InlineData("SoundTrap", TrapChargeStatus.discharged, 3f)]
    public void ShockBulletChargesAnElectroTrapAndDrainsOthers(string trapName, TrapChargeStatus after, float radius)
    {
        Load("SimpleGameLevel", 5);
        PickUp(trapName, "Shocker");
        var trap = ThrowAway(trapName);
        LookAt(trap.transform.position);
        Fire();
        EngineHost.RunSeconds(0.5f);
        // The same shock bullet gives different results: an electro trap goes to doublePower with
        // a 4.5 radius, while a sound trap is discharged with radius 3.
        Assert.Equal(after, trap.trapChargeStatus);
        Assert.Equal(radius, trap.GetComponent<SphereCollider>().radius);
    }

    [Fact]
    public void PickingATrapUpDisarmsItAndABatteryRechargesItInTheHands()
    {
        Load("SimpleGameLevel", 5);
        PickUp("IceTrap", "Shocker");
        var trap = ThrowAway("IceTrap");
        LookAt(trap.transform.position);
        Fire();                                           // a shock bullet drains the cryo trap
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(TrapChargeStatus.discharged, trap.trapChargeStatus);
        CnInputManager.SetAxis("Vertical", 1f);
        while (trap.transform.position.z - PlayerController._playerTransform.position.z > 1.2f) EngineHost.Step();
        CnInputManager.SetAxis("Vertical", 0f);
        PickUp(trap.gameObject);
        Assert.Equal(TrapStatus.notActive, trap.trapStatus);
        Hold("IceTrap");
        Fire();
        // A trap in the hands with no battery only shows a popup. Once a battery is taken, the
        // same press charges the trap and uses up the battery.
        Assert.Equal("No Batteries", Popup);
        PickUp("Battery");
        Fire();
        Assert.Equal(TrapChargeStatus.charged, trap.trapChargeStatus);
        Assert.Null(Slot("Battery"));
    }

    [Theory]
    [InlineData("IceTrap")]
    [InlineData("SoundTrap")]
    public void CryoTrapFreezesThePlayerAndSoundTrapMakesNoise(string trapName)
    {
        Load("SimpleGameLevel", 5);
        PickUp(trapName);
        var trap = Hold(trapName).GetComponent<Trap>();
        Throw(0.1f);
        // 3.3 s is the point where the electro trap had already fired on the player in the test
        // above.
        EngineHost.RunSeconds(3.3f);
        bool cryo = trapName == "IceTrap";
        Assert.Equal(cryo, GameObject.Find("FirstPersonCharacter").GetComponent<GlowEffect>().enabled);
        Assert.Equal(cryo ? "You are paralyzed" : "", Popup);
        Assert.Equal(cryo ? TrapChargeStatus.discharged : TrapChargeStatus.charged, trap.trapChargeStatus);
        bool noise = false;
        // Ten frames are sampled and OR-ed together, so a noise icon that shows for only part of
        // that time still counts.
        for (int i = 0; i < 10; i++, EngineHost.Step()) noise |= GameObject.Find("Noise2").GetComponent<Image>().enabled;
        Assert.Equal(!cryo, noise);
    }

    [Fact]
    public void ElectroTrapShocksTheNeighbor()
    {
        Load("SimpleGameLevel", 5);
        PickUp("ElectroTrap", "Shocker");
        var trap = ThrowAway("ElectroTrap");
        var neighbor = GameObject.Find("Neighbor");
        neighbor.transform.position = trap.transform.position;
        EngineHost.RunSeconds(1.5f);
        Assert.True(neighbor.GetComponent<Animator>().GetBool("Shock"));
    }

    [Fact]
    public void FastThrowShattersTheWindowAndCallsTheNeighbor()
    {
        Night(new Vector3(8f, 0.75f, 38.3f));
        PickUp("Battery");
        Hold("Battery");
        var pane = GameObject.Find("BrokenGlass (1)");
        var shard = pane.transform.Find("Shard1").gameObject;
        // Walking slowly presses the held battery into the pane. The pane must stay whole and the
        // shard hidden; only the fast throw below breaks it.
        Walk(0.5f, 0.8f);                                 // the held battery touches the pane slowly
        Assert.True(pane.GetComponent<MeshRenderer>().enabled);
        Assert.False(shard.activeSelf);
        Walk(-0.5f, 0.8f);
        Throw(0.6f);
        EngineHost.Step(5);
        Assert.False(pane.GetComponent<MeshRenderer>().enabled);
        Assert.True(shard.activeSelf);
        Assert.True(pane.transform.parent.GetComponent<AudioSource>().isPlaying);
        Assert.True(GameObject.Find("Noise3").GetComponent<Image>().enabled);
        var to = GameObject.Find("Neighbor").GetComponent<UnityEngine.AI.NavMeshAgent>().destination;
        // Only x and z are compared, because the agent's destination height depends on the nav
        // mesh.
        Assert.Equal(new Vector2(8f, 40f), new Vector2(to.x, to.z));  // the neighbor heads for the window
        EngineHost.RunSeconds(3.1f);
        // The shards are hidden again about three seconds after the break.
        Assert.False(shard.activeSelf);
    }

    [Fact]
    public void FastBatteryAtTheJoystickOpensTheElectronicLock()
    {
        Night(new Vector3(-7f, 0.75f, 42.6f));
        var door = GameObject.Find("ElectricDoor").GetComponent<Doors>();
        var lockObj = GameObject.Find("Electronic Lock");
        Assert.True(door.boltLocked);
        PickUp("Battery");
        Hold("Battery");
        // A slow press of the battery against the lock leaves the bolt shut even after an extra
        // second.
        Walk(0.5f, 0.8f);                                 // a slow touch does nothing
        EngineHost.RunSeconds(1f);
        Assert.True(door.boltLocked);
        Walk(-0.5f, 0.8f);
        Throw(0.6f);
        EngineHost.Step(3);
        Assert.True(lockObj.GetComponentInChildren<ParticleSystem>().isPlaying);
        Assert.True(lockObj.GetComponentInChildren<AudioSource>().isPlaying);
        EngineHost.RunSeconds(0.6f);
        // The bolt opens about 0.6 s after the sparks start, and the door's nav obstacle is
        // disabled so the way through is open. Three seconds later the lock object is deactivated.
        Assert.False(door.boltLocked);
        Assert.False(door.Obstacle.enabled);
        EngineHost.RunSeconds(3f);
        Assert.False(lockObj.activeSelf);
    }

    [Fact]
    public void AppleSpawnerAddsAnAppleEachIntervalUpToTheLimit()
    {
        Load("SimpleGameLevel", 5);
        var spawner = Object.FindObjectOfType<AppleSpawner>();
        // With the interval set to 5 s, no apple appears at 4 s and one appears by 5.5 s. It must
        // lie within 0.5 in x and z of one of the spawner's child points.
        spawner.SpawnInterval = 5f;
        int start = GameObject.FindGameObjectsWithTag("Apple").Length;
        EngineHost.RunSeconds(4f);
        Assert.Equal(start, GameObject.FindGameObjectsWithTag("Apple").Length);
        EngineHost.RunSeconds(1.5f);
        var apples = GameObject.FindGameObjectsWithTag("Apple");
        Assert.Equal(start + 1, apples.Length);
        Assert.Contains(apples, a => spawner.transform.Cast<Transform>().Any(p =>
            Mathf.Abs(a.transform.position.x - p.position.x) <= 0.5f && Mathf.Abs(a.transform.position.z - p.position.z) <= 0.5f));
        while (GameObject.FindGameObjectsWithTag("Apple").Length < spawner.SpawnLimit) LevelScene.AddApple(new Vector3(5f, 0.15f, 5f));
        EngineHost.RunSeconds(5.5f);
        Assert.Equal((int)spawner.SpawnLimit, GameObject.FindGameObjectsWithTag("Apple").Length);
    }
}
