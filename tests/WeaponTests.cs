using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

// Weapons, bullets, traps, broken glass, the electronic lock and the apple spawner, driven as a player does.
public class WeaponTests : GameTest
{
    static Button Btn(string name) => GameObject.Find(name).GetComponent<Button>();
    static string Popup => GameObject.Find("PopupText").GetComponent<Text>().text;
    static AudioSource Sfx(int i) => AudioController.Instance.SoundSources[i];
    static int Bullets => Object.FindObjectsOfType<Bullet>().Length;
    static void Fire() => Click(Btn("FireBtn"));

    // Turns the view with the touch pad until the camera points at p.
    static void LookAt(Vector3 p)
    {
        var cam = Camera.main.transform;
        for (int i = 0; i < 45; i++)
        {
            Vector3 d = p - cam.position;
            float yaw = Mathf.DeltaAngle(PlayerController._playerTransform.eulerAngles.y, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg);
            float pitch = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
            float now = cam.localEulerAngles.x > 180f ? cam.localEulerAngles.x - 360f : cam.localEulerAngles.x;
            CnInputManager.SetAxis("Horizontal_M", Mathf.Clamp(yaw / 2f, -1f, 1f));
            CnInputManager.SetAxis("Vertical_M", Mathf.Clamp((now - pitch) / 2f, -1f, 1f));
            EngineHost.Step();
        }
        CnInputManager.SetAxis("Horizontal_M", 0f);
        CnInputManager.SetAxis("Vertical_M", 0f);
    }

    static void LookAhead() => LookAt(Camera.main.transform.position + PlayerController._playerTransform.forward * 10f);

    // Looks at the item and takes it with PushPull; the view turns back ahead.
    static void PickUp(GameObject item)
    {
        LookAt(item.transform.position);
        Click(Btn("PushPull"));
        EngineHost.Step();
    }

    static void PickUp(params string[] names)
    {
        foreach (var n in names) PickUp(LevelScene.AddItem(n, PlayerController._playerTransform.position + new Vector3(0f, -0.6f, 1.2f)));
        LookAhead();
    }

    static UIInventorySlot Slot(string name) => Inventory._inventory._uiSlots.FirstOrDefault(
        s => s.gameObject.activeSelf && s._uiSlotItem != null && s._uiSlotItem._name == name);

    static GameObject Hold(string name)
    {
        Slot(name).OnPointerClick(null);
        EngineHost.Step();
        return PlayerController._objInHands;
    }

    static void Throw(float hold)
    {
        var pr = GameObject.Find("ThrowMapObj").GetComponent<PressRelease>();
        pr.OnPointerDown(null);
        EngineHost.RunSeconds(hold);
        pr.OnPointerUp(null);
    }

    static void Walk(float v, float seconds)
    {
        CnInputManager.SetAxis("Vertical", v);
        EngineHost.RunSeconds(seconds);
        CnInputManager.SetAxis("Vertical", 0f);
    }

    // The night (chapter 2, tutorial done): the electronic lock is on and the neighbor answers noises.
    void Night()
    {
        PlayerPrefs.SetInt("Tutorial", 2);
        PlayerPrefs.SetInt("currentChapter", 2);
        PlayerPrefs.SetInt("CurrentQuest", 5);
        Load("SimpleGameLevel");
        EngineHost.RunSeconds(8f);
    }

    static void Place(Vector3 p)
    {
        PlayerController._playerTransform.position = p;
        EngineHost.Step(2);
    }

    [Fact]
    public void BlasterEmptiesItsMagazineThenRechargesFromABattery()
    {
        Load("SimpleGameLevel", 5);
        PickUp("Blaster", "Battery");
        Hold("Blaster");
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
        Assert.Equal(0, Bullets);                         // the empty blaster takes the battery instead
        Assert.Null(Slot("Battery"));
        Assert.True(Sfx(0).isPlaying);                    // the charge sound
        EngineHost.RunSeconds(1.2f);
        Fire();
        EngineHost.Step();
        Assert.Equal(1, Bullets);
    }

    [Theory]
    [InlineData("Blaster", "BlasterShots")]
    [InlineData("Shocker", "ShockerShots")]
    public void EmptyGunWithoutBatteryNeitherFiresNorCharges(string gun, string savedShots)
    {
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
        Assert.Empty(EngineHost.Log.Where(l => l.StartsWith("Error")));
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
        EngineHost.RunSeconds(0.6f);
        Fire();
        EngineHost.Step();
        Assert.Equal("1", Slot("StickyBullet").CollectableText.text);
        var shot = Object.FindObjectsOfType<InventoryItem>().Single(x => x._name == "StickyBullet");
        Assert.True(shot.GetComponent<Rigidbody>().velocity.z > 10f);
        EngineHost.RunSeconds(0.6f);
        Fire();
        EngineHost.RunSeconds(0.6f);
        Assert.Null(Slot("StickyBullet"));
        Fire();                                           // none left: nothing more flies
        EngineHost.Step();
        Assert.Empty(EngineHost.Log.Where(l => l.StartsWith("Error")));
    }

    [Fact]
    public void ThrownElectroTrapArmsWarnsThenShocksThePlayer()
    {
        Load("SimpleGameLevel", 5);
        PickUp("ElectroTrap");
        var trap = Hold("ElectroTrap").GetComponent<Trap>();
        var anim = trap.GetComponent<Animator>();
        Throw(0.1f);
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
}
