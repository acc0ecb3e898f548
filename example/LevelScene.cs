// The builder of the level scenes ("SimpleGameLevel", "Level_2", one builder): just the objects the level's
// scripts look up by name, tag or type and through their fields, the Resources entries and layer names they
// use, and the buttons the scene wires bound to their handlers. Blank placeholder art, plain positions.
// Tests add what they need on top the way the level holds it: AddDoor, AddItem/AddApple, AddMapObj, AddTrap.
using System;
using System.Collections.Generic;
using CnControls;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandardAssets.Characters.FirstPerson;
using static SceneKit;

/// <summary>
/// Both level scenes come from the one private Build, with a flag. Only Register, PlayerLayer and
/// the Add* helpers are public; the rest are private builders that Build calls in a fixed order.
/// </summary>
public static class LevelScene
{
    // PlayerController's shots skip layer 11 (the player), Turrel aims along LayerMask "PlayerLayer".
    public const int PlayerLayer = 11;
    /// <summary>
    /// Layer 2 is Unity's built-in "Ignore Raycast" layer. Trigger zones, the turret and the
    /// neighbor's door checker go on it, and the player's raycast mask leaves it out.
    /// </summary>
    const int IgnoreRaycast = 2;

    // Inventory items the level knows (Resources/InventoryItems/<name>): stackable kinds carry their own tag.
    static readonly string[] ItemNames =
    {
        "Apple", "Battery", "StickyBullet", "SoundTrap", "ElectroTrap", "IceTrap",
        "StickyGun", "Blaster", "Shocker", "GateKey", "MedKey", "SilverKey", "GoldKey"
    };

    /// <summary>
    /// Both names are bound to the same builder. The flag only changes the seller and the name and
    /// target of the door at z -10, so the two scenes share everything else.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene("SimpleGameLevel", () => Build(false));
        EngineHost.RegisterScene("Level_2", () => Build(true));
    }

    /// <summary>
    /// Order matters here. The layer name and the item setup come first, and the quest controller's
    /// list is filled before QuestObj indexes it. The UI comes last because it needs the player,
    /// the event door and InitFirstNight built earlier.
    /// </summary>
    static void Build(bool level2)
    {
        // Naming layer 11 before anything is put on it lets the turret's LayerMask lookup of
        // "PlayerLayer" resolve to the same index the player gets.
        LayerMask.SetLayerName(PlayerLayer, "PlayerLayer");
        // When the level is reached from the menu, the kept managers are already alive and are not
        // duplicated. When the level is started directly, they are created here.
        MenuScenes.EnsurePersistentManagers();
        // All thirteen Resources item objects get their tag, colliders and InventoryItem before
        // BuildPlayer and the AppleSpawner load InventoryItems/StickyBullet and
        // InventoryItems/Apple by the same paths.
        foreach (string name in ItemNames) MakeItem(ResourcePrefab("InventoryItems/" + name));

        // A y of 0.75 is half the CharacterController's 1.5 height, so with its centre at the
        // origin the capsule's bottom sits at y 0. StartPoint copies this position.
        PlayerController player = BuildPlayer(new Vector3(0f, 0.75f, 0f));
        Obj("StartPoint").transform.position = player.transform.position;
        Add<Camera>(Obj("MiniMapCam"));
        Add<MinimapCameraController>(Obj("MinimapCameraController"));

        // The world: gate, fence, yard, house, and what the quests and hints point at.
        var gate = BuildGate();
        // y 0.25 is half the MapObj box's 0.5 height, so the box rests on the ground. The same box
        // is quest 1's object and AdHintsController's Box.
        var box = AddMapObj("BoxWithHint", new Vector3(8f, 0.25f, 6f));
        Add<VelocityMeter>(box);
        var fence = Trigger("Fence", new Vector3(10f, 1f, 10f), new Vector3(4f, 3f, 1f));
        Add<FenceQuest>(fence);
        // The yard trigger, 40 by 38 and centred at z 30, covers x -20 to 20 and z 11 to 49. That
        // holds the house door at 40 and the neighbor's points at 26 and 44.
        Add<OnYardDetection>(Trigger("Yard", new Vector3(0f, 1.5f, 30f), new Vector3(40f, 3f, 38f)));
        var cinematic = Trigger("CinematicQuest", new Vector3(0f, 1f, 16f), new Vector3(6f, 3f, 1f));
        // The cinematic position's y of 0.75 matches the player's standing height set in
        // BuildPlayer.
        Add<CinematicQuest>(cinematic).cinematicPosition = new Vector3(0f, 0.75f, 16f);
        var cinematicCam = Obj("CinematicCamera");
        Add<Camera>(cinematicCam);
        Add<Animation>(cinematicCam);
        Obj("CinematicPoint_1").transform.position = new Vector3(0f, 0f, 30f);
        Add<EscapeQuest>(Obj("EscapeQuest"));
        // MyDoor has no Doors component and no Door tag. Its own controller and Animator drive it,
        // and AdHintsController gets it as HomeDoors.
        var myDoor = Solid("MyDoor", new Vector3(-10f, 1f, 0f), new Vector3(1f, 2f, 0.2f));
        Add<Animator>(myDoor);
        Add<MyHomeDoorController>(myDoor);
        // The house door is locked with no key set. InitFirstNight takes it both as its main door
        // and as the only entry of its closed doors.
        var houseDoor = AddDoor("HouseDoor", new Vector3(0f, 1f, 40f), true);
        Add<GetInHouseQuest>(Trigger("GetInHouseQuest", new Vector3(0f, 1f, 42f), new Vector3(6f, 3f, 1f)));
        Add<MonitorsQuest>(Trigger("MonitorsQuest", new Vector3(0f, 1f, 48f), new Vector3(4f, 3f, 1f)));
        // Each of the two cards and the valve is a placeholder plus a 2x3x2 trigger at the same
        // spot. The placeholders become quest objects 7, 8 and 9.
        var blueCard = Placeholder("BlueCard", new Vector3(5f, 1f, 48f));
        Add<TakeBlueCard>(Trigger("TakeBlueCard", new Vector3(5f, 1f, 48f), new Vector3(2f, 3f, 2f)));
        var greenCard = Placeholder("GreenCard", new Vector3(8f, 1f, 48f));
        Add<TakeGreenCard>(Trigger("TakeGreenCard", new Vector3(8f, 1f, 48f), new Vector3(2f, 3f, 2f)));
        var valve = Placeholder("Valve", new Vector3(11f, 1f, 48f));
        Add<TakeValve>(Trigger("TakeValve", new Vector3(11f, 1f, 48f), new Vector3(2f, 3f, 2f)));
        // AddGlass returns the pane child that carries BrokenGlass, not its "Window" parent. The
        // variable names and the object names differ, and each is used as it stands.
        var glass5 = AddGlass("BrokenGlass (1)", new Vector3(8f, 1.5f, 40f));
        var glass6 = AddGlass("BrokenGlass (4)", new Vector3(-8f, 1.5f, 40f));
        // The link's two ends are made its children and then placed in world space. They sit at z
        // 39 and z 41, one on each side of glass5's pane at x 8, z 40.
        var link = Add<OffMeshLink>(Obj("WindowLink"));
        link.startTransform = Obj("LinkStart", link.transform).transform;
        link.endTransform = Obj("LinkEnd", link.transform).transform;
        link.startTransform.position = new Vector3(8f, 0f, 39f);
        link.endTransform.position = new Vector3(8f, 0f, 41f);
        // OffMeshController is handed glass5's BrokenGlass, which links this crossing to that
        // window.
        Add<OffMeshController>(link.gameObject).brokenGlass = glass5.GetComponent<BrokenGlass>();

        // The electric door: bolt-locked at night by its Electronic Lock; a throw at the joystick opens it.
        var electricDoor = AddDoor("ElectricDoor", new Vector3(-5f, 1f, 45f));
        // The door is 0.1 deep at z 45, so its front face is at 44.95. The lock, 0.1 deep at z
        // 44.9, spans 44.85 to 44.95 and so sits flush against it.
        var elock = Solid("Electronic Lock", new Vector3(-5.5f, 1.2f, 44.9f), new Vector3(0.2f, 0.2f, 0.1f));
        // Passing true keeps the lock's world position while it becomes the door's child, so it
        // moves with the door.
        elock.transform.SetParent(electricDoor.transform, true);
        Add<Rigidbody>(elock).isKinematic = true;
        Add<ParticleSystem>(Obj("Sparks", elock.transform));
        Add<AudioSource>(Obj("Sound", elock.transform)).clip = Clip("ElectronicLock");
        // The lock's helper is passed straight to the joystick box's JoystickQuestHelper. That
        // field is the only link between the two objects.
        var lockHelper = Add<ElectronicLockHelper>(elock);
        var joystickBox = Solid("LockJoystick", new Vector3(-7f, 1f, 44f), new Vector3(0.5f, 0.5f, 0.5f));
        Add<JoystickQuestHelper>(joystickBox).ElectronicLockHelper = lockHelper;

        // y 0.15 is half of MakeItem's 0.3 collider, so each item rests on the ground.
        var gateKey = AddItem("GateKey", new Vector3(3f, 0.15f, 5f));
        var shocker = AddItem("Shocker", new Vector3(-3f, 0.15f, 46f));
        var medKey = AddItem("MedKey", new Vector3(-2f, 0.15f, 46f));
        var silverKey = AddItem("SilverKey", new Vector3(-1f, 0.15f, 46f));
        var goldKey = AddItem("GoldKey", new Vector3(1f, 0.15f, 46f));
        var phone = AddMapObj("CodeSmartPhone", new Vector3(2f, 0.1f, 46f));

        // Notes, binoculars, globe, secret quest, seller: things the player's ray picks.
        Add<TheNote>(Solid("Note", new Vector3(-8f, 1f, 4f), new Vector3(0.3f, 0.3f, 0.05f))).noteText =
            "The neighbor keeps his keys in the house.";
        // The binoculars get only a tag and no script. BinocularsHelper and BinocularsTarget are
        // separate objects.
        Solid("Binoculars", new Vector3(8f, 1f, 0f), new Vector3(0.3f, 0.3f, 0.3f)).tag = "Binoculars";
        Obj("BinocularsTarget").transform.position = new Vector3(0f, 5f, 40f);
        Add<BinocularsHelper>(Obj("BinocularsHelper"));
        Add<GlobusHelper>(Solid("Globus", new Vector3(8f, 1f, 4f), new Vector3(0.5f, 0.5f, 0.5f)));
        Add<SecretQuest>(Solid("SecretQuest", new Vector3(8f, 1f, 8f), new Vector3(0.5f, 0.5f, 0.5f)));
        // The seller exists only in SimpleGameLevel. In Level_2 the task panel's "Find the seller"
        // text has no seller to point to.
        if (!level2) Solid("Seller", new Vector3(-8f, 1f, 8f), new Vector3(1f, 2f, 1f)).tag = "Seller";
        // In SimpleGameLevel this door loads Level_2. In Level_2 it is named DoorBack and loads
        // SimpleGameLevel, so the two scenes link both ways.
        var nextDoor = AddDoor(level2 ? "DoorBack" : "DoorNextLevel", new Vector3(0f, 1f, -10f));
        Add<DoorNextLevel>(nextDoor).levelName = level2 ? "SimpleGameLevel" : "Level_2";
        // The only use of EventDoor here is that its Doors is handed to GameOverHelper as
        // EventDoors.
        var eventDoor = AddDoor("EventDoor", new Vector3(0f, 1f, 55f));
        // The map-limits strip lies at z -20, past the door at -10, and spans x -20 to 20.
        Add<MapLimitsTips>(Trigger("MapLimits", new Vector3(0f, 1f, -20f), new Vector3(40f, 3f, 1f)));
        var spawner = Obj("AppleSpawner");
        Obj("SpawnPoint1", spawner.transform).transform.position = new Vector3(-4f, 0.5f, 20f);
        Obj("SpawnPoint2", spawner.transform).transform.position = new Vector3(4f, 0.5f, 24f);
        // The spawner's prefab is the Resources apple that MakeItem prepared at the start of
        // Build.
        Add<AppleSpawner>(spawner).ApplePrefab = (GameObject)Resources.Load("InventoryItems/Apple");
        Add<LoadFromFile>(Obj("LoadFromFile"));
        // Unlike the apple spawner's prefab, SpawnerWithDelay's spawnObject is a live apple
        // already in the scene at x -15.
        Add<SpawnerWithDelay>(Obj("SpawnerWithDelay")).spawnObject = AddApple(new Vector3(-15f, 0.15f, 20f));
        var fly = Obj("Fly");                           // a small wanderer, no collider
        fly.transform.position = new Vector3(15f, 2f, 15f);
        Add<MeshRenderer>(fly);
        Add<Random_movement>(fly);
        // The house's low room: the minimap camera drops to 1.5 inside.
        Trigger("LowRoom", new Vector3(-12f, 1.5f, 46f), new Vector3(4f, 3f, 3f)).tag = "ChangeMiniMapCamPos";

        // The neighbor and his chapter points (parents "1" and "2"), the cop, his points and zone, the probe, a turret.
        var points = Obj("EnemyPoints");
        // This builds two parents named "1" and "2", each with Point1 to Point3 tagged NavPoint. x
        // runs -6, 0, 6, and z is 26 for chapter 1 and 44 for chapter 2. For example, chapter 2
        // with i = 2 gives (6, 0, 44).
        for (int chapter = 1; chapter <= 2; chapter++)
        {
            var parent = Obj(chapter.ToString(), points.transform);
            for (int i = 0; i < 3; i++)
            {
                var p = Obj("Point" + (i + 1), parent.transform);
                p.tag = "NavPoint";
                p.transform.position = new Vector3(-6f + 6f * i, 0f, chapter == 1 ? 26f : 44f);
            }
        }
        // QuestController is created here, but its quest list is only filled further down, before
        // any QuestObj call.
        var questController = Add<QuestController>(Obj("QuestController"));
        Add<EnemyPoints>(points);
        // The neighbor starts at z 30, inside the yard trigger and between the two chapters' point
        // rows.
        BuildNeighbor(new Vector3(0f, 0f, 30f));
        var copPoints = Obj("CopNavPoints");
        // The cop's points lie on x -25 at z -10, 0 and 10. The cop starts on the first one.
        for (int i = 0; i < 3; i++)
            Obj("CopPoint" + (i + 1), copPoints.transform).transform.position = new Vector3(-25f, 0f, -10f + 10f * i);
        Add<CopNavPoints>(copPoints);
        BuildCop(new Vector3(-25f, 0f, -10f));
        // The dangerous zone, 30 long and centred at z 0, spans z -15 to 15, so it covers all
        // three cop points.
        Trigger("DangerousZone", new Vector3(-25f, 1.5f, 0f), new Vector3(10f, 3f, 30f)).tag = "DangerousZone";
        // The probe is handed the player's GameObject, not its PlayerController.
        BuildProbe(player.gameObject, new Vector3(20f, 0f, 30f));
        BuildTurret(new Vector3(20f, 1f, 50f));

        // Quest objects by quest number (GateQuest, FenceQuest, TakeBlueCard, TakeGreenCard, TakeValve read them).
        var firstGateLock = gate.transform.Find("Right/FirstGateLock").gameObject;
        // One empty QuestObjects is added per entry of Constants.Quests, so the later indexes
        // exist. Using indexes 7 to 9 needs at least ten quests. The lock found just above depends
        // on BuildGate parenting the bolts under the "Right" door.
        for (int i = 0; i < Constants.Quests.Length; i++) questController._questsObjects.Add(new QuestObjects());
        QuestObj(questController, 0, firstGateLock);
        QuestObj(questController, 1, box);
        QuestObj(questController, 7, blueCard);
        QuestObj(questController, 8, greenCard);
        QuestObj(questController, 9, valve);

        // Both of the night's door fields point at the same house-door Doors. The closed-doors
        // array holds that one door only.
        var night = Add<InitFirstNight>(Obj("InitFirstNight"));
        night.mainDoor = houseDoor.GetComponent<Doors>();
        night.closedDoors = new[] { houseDoor.GetComponent<Doors>() };

        var hints = Add<AdHintsController>(Obj("AdHintsController"));
        hints.Box = box;
        // The grate exists only as this placeholder; no other object in the level refers to it.
        hints.Grate = Placeholder("Grate", new Vector3(3f, 0f, 38f));
        hints.BoltLock = firstGateLock;
        hints.HomeDoors = myDoor;
        // glass6's pane is both the quest glass and the border glass. glass5's pane is the only
        // entry of the Glasses5 array.
        hints.Glass6Quest = glass6;
        hints.Glass6Border = glass6;
        hints.Glasses5Quest = new[] { glass5 };
        // Each lock is placed inside its own "Holder" parent, because AdHintsController reads the
        // parent's active flag.
        hints.MedLock = LockPlaceholder("MedLock", new Vector3(-3f, 1f, 50f));
        hints.SilverLock = LockPlaceholder("SilverLock", new Vector3(-2f, 1f, 50f));
        hints.GoldLock = LockPlaceholder("GoldLock", new Vector3(-1f, 1f, 50f));
        hints.ElectricDoor = electricDoor.GetComponent<Doors>();
        hints.Shocker = shocker;
        hints.MedKey = medKey;
        hints.SilverKey = silverKey;
        hints.GoldKey = goldKey;
        hints.Phone = phone;
        hints.CodeLock = Placeholder("CodeLock", new Vector3(4f, 1f, 50f));

        // BuildUI runs last because it binds buttons to the player's methods and hands the event
        // door and the night to the UI's scripts.
        BuildUI(player, eventDoor.GetComponent<Doors>(), night);
    }

    // ---- The player: FPSController (tag Player) with its camera "FirstPersonCharacter" as child 0 holding
    // the hand places, and "kid", the body with the Animator that IK works on.
    static PlayerController BuildPlayer(Vector3 position)
    {
        // The root is tagged Player and put on layer 11. That layer keeps it out of its own camera
        // ray and lets the turret's PlayerLayer mask match it.
        var go = Obj("FPSController");
        go.tag = "Player";
        go.layer = PlayerLayer;
        go.transform.position = position;
        var cc = Add<CharacterController>(go);
        cc.height = 1.5f;
        cc.radius = 0.3f;

        // The camera sits 0.6 above the capsule's centre. With the root at y 0.75, the eye is at y
        // 1.35.
        var camGo = Obj("FirstPersonCharacter", go.transform);
        camGo.tag = "MainCamera";
        camGo.transform.localPosition = new Vector3(0f, 0.6f, 0f);
        var cam = Add<Camera>(camGo);
        Add<AudioListener>(camGo);
        // GlowEffect is added but turned off.
        Add<GlowEffect>(camGo).enabled = false;
        // The mask is ~((1 << 11) | (1 << 2)), which is ~2052: every layer except the player's own
        // capsule and the Ignore Raycast trigger zones. The ray then reaches the objects behind
        // them.
        Add<PlayerRaycaster>(camGo)._layerMask = ~((1 << PlayerLayer) | (1 << IgnoreRaycast));
        Obj("ItemPlace", camGo.transform).transform.localPosition = new Vector3(0.3f, -0.3f, 0.6f);
        Obj("BulletPlace", camGo.transform).transform.localPosition = new Vector3(0.15f, -0.25f, 0.5f); // off the aim ray
        Obj("GunPlace", camGo.transform).transform.localPosition = new Vector3(0.25f, -0.25f, 0.4f);

        // At a local y of -0.75, kid's origin is at the capsule's bottom, which is ground level.
        // Its Animator is the one IKLocalController works on.
        var kid = Obj("kid", go.transform);
        kid.transform.localPosition = new Vector3(0f, -0.75f, 0f);
        Add<Animator>(kid);
        Add<IKLocalController>(kid);

        // The FirstPersonController is given the child camera, and its vertical look is capped at
        // 60 degrees.
        var fpc = Add<FirstPersonController>(go);
        fpc.m_Camera = cam;
        fpc.m_MouseLook.MaximumX = 60f;
        var pc = Add<PlayerController>(go);
        pc._isWalkingLimit = 0.7f;
        pc.standmask = 1;                               // Default: a roof blocks standing up
        pc.sitShift = new Vector3(0f, 0.35f, 0f);
        pc.throwForce = 8f;                             // a hard throw lands loud (noise 3), a soft one quiet
        pc.stickybulletSpeed = 20f;                     // sticky bullets are the items (mass 1): 20 units/s
        // The two shot prefabs differ only in the shock flag: lightning shots are shock bullets
        // and cryo shots are not.
        pc.CryoBulletPrefab = BulletPrefab("CryoBullet", false);
        pc.LightningBulletPrefab = BulletPrefab("LightningBullet", true);
        // The sticky bullet is the Resources inventory item itself, not a BulletPrefab. That is
        // why it has a mass of 1 and a speed of its own.
        pc.StickyBulletPrefab = (GameObject)Resources.Load("InventoryItems/StickyBullet");
        Add<Inventory>(go);
        return pc;
    }

    /// <summary>
    /// Each shot is a 0.1-radius sphere with gravity off, so it flies straight at the speed its
    /// impulse gives it. Bullet's shock flag picks its kind.
    /// </summary>
    static GameObject BulletPrefab(string name, bool shock)
    {
        var go = Prefab(name);
        Add<SphereCollider>(go).radius = 0.1f;
        var rb = Add<Rigidbody>(go);
        rb.useGravity = false;
        rb.mass = 100f;                                 // the shots' impulses (2000, the turret's 1000) give 20 and 10 units/s
        Add<MeshRenderer>(go);
        Add<Bullet>(go).IsShockBullet = shock;
        return go;
    }

    static void BuildNeighbor(Vector3 position)
    {
        // The 2-high box gets its centre lifted by one, so it spans y 0 to 2 above a root standing
        // on the ground.
        var go = Solid("Neighbor", position, new Vector3(0.6f, 2f, 0.6f));
        go.tag = "Enemy";
        go.GetComponent<BoxCollider>().center = Vector3.up;
        // A kinematic Rigidbody keeps physics forces and collisions from moving the body.
        Add<Rigidbody>(go).isKinematic = true;
        Add<Animator>(go);
        Add<NavMeshAgent>(go);
        // The child's name is used exactly as it stands.
        var body = Obj("neiborgh", go.transform);
        Add<SkinnedMeshRenderer>(body);
        // The door checker sits 1 up and 0.5 ahead as a trigger on the Ignore Raycast layer. Unity
        // sends trigger events only when one side has a Rigidbody. The doors built by AddDoor have
        // none, so the checker carries its own kinematic one.
        var checker = Obj("DoorChecker", go.transform);
        checker.tag = "DoorChecker";
        checker.layer = IgnoreRaycast;
        checker.transform.localPosition = new Vector3(0f, 1f, 0.5f);
        var trigger = Add<BoxCollider>(checker);
        trigger.isTrigger = true;
        Add<Rigidbody>(checker).isKinematic = true;
        Add<EnemyController>(go).playerMask = 1;
        Add<CatchUpNeighbor>(go);
    }

    static void BuildCop(Vector3 position)
    {
        // The cop is built like the neighbor's body, with the same raised box, kinematic
        // Rigidbody, Animator and NavMeshAgent, but without a door checker.
        var go = Solid("Cop", position, new Vector3(0.6f, 2f, 0.6f));
        go.tag = "Cop";
        go.GetComponent<BoxCollider>().center = Vector3.up;
        Add<Rigidbody>(go).isKinematic = true;
        Add<Animator>(go);
        Add<NavMeshAgent>(go);
        Add<MeshRenderer>(Obj("CopBody", go.transform));
        Add<CopController>(go);
        Add<CatchUp>(go);
    }

    static void BuildProbe(GameObject player, Vector3 position)
    {
        var go = Obj("Probe");
        go.transform.position = position;
        Add<Animator>(go);
        Add<NavMeshAgent>(go);
        Add<AudioSource>(go);
        var body = Obj("Body", go.transform);
        // One light serves as both podeLight and spotLight.
        var light = Add<Light>(Obj("PodeLight", body.transform));
        var probe = Add<ProbeAI>(go);
        probe.player = player;
        probe.body = body;
        probe.podeLight = light;
        probe.spotLight = light;
        probe.speed = 1.5f;
        probe.agroDistance = 8f;
        probe.waitTime = 3f;
        probe.clipRed = Clip("Alarm");
        probe.movePoints = new List<Transform>();
        // The patrol points are created at the root, not under the probe, so they stay put while
        // it moves. They are at z 30, 36 and 42 along x 20.
        for (int i = 0; i < 3; i++)
        {
            var p = Obj("ProbePoint" + (i + 1));
            p.transform.position = position + new Vector3(0f, 0f, 6f * i);
            probe.movePoints.Add(p.transform);
        }
    }

    static void BuildTurret(Vector3 position)
    {
        var go = Obj("Turret");
        go.transform.position = position;
        // On Ignore Raycast the turret's 6-radius range sphere does not block the player's ray.
        // Its trigger marks the range the turret reacts in.
        go.layer = IgnoreRaycast;
        var range = Add<SphereCollider>(go);
        range.isTrigger = true;
        range.radius = 6f;
        var fire = Obj("FirePoint", go.transform);
        fire.transform.localPosition = new Vector3(0f, 0f, 0.5f);
        var turret = Add<Turrel>(go);
        turret.firePoint = fire.transform;
        // The turret fires non-shock bullets from the same BulletPrefab builder as the player's
        // cryo shot.
        turret.CryoBulletPrefab = BulletPrefab("TurretBullet", false);
    }

    // The gate: GateQuest with doors "Right" and "Left" (bolt-locked by FirstGateLock; SecondGateLock is the night's).
    static GameObject BuildGate()
    {
        var gate = Obj("Gate");
        gate.transform.position = new Vector3(0f, 1f, 10f);
        // Both doors are made by AddDoor at x ±0.5 and then reparented with their world positions
        // kept. They stay tagged Door but are switched to gates.
        var right = AddDoor("Right", new Vector3(0.5f, 1f, 10f));
        var left = AddDoor("Left", new Vector3(-0.5f, 1f, 10f));
        right.transform.SetParent(gate.transform, true);
        left.transform.SetParent(gate.transform, true);
        var doors = new[] { right.GetComponent<Doors>(), left.GetComponent<Doors>() };
        foreach (var d in doors)
        {
            // Each door is marked as a gate rather than a plain door, starts bolt-locked, and gets
            // a SecondGateController.
            d.isDoor = false;
            d.isGate = true;
            d.boltLocked = true;
            Add<SecondGateController>(d.gameObject);
        }
        foreach (string name in new[] { "FirstGateLock", "SecondGateLock" })
        {
            // Both bolts share one spot on the right door. Each BoltController gets both doors, so
            // either bolt acts on the whole gate.
            var bolt = Solid(name, new Vector3(0.1f, 1.2f, 9.9f), new Vector3(0.2f, 0.2f, 0.1f));
            bolt.tag = "Bolt";
            // Parenting under "Right" is what lets Build find "Right/FirstGateLock".
            bolt.transform.SetParent(right.transform, true);
            Add<Animation>(bolt);
            Add<Animator>(bolt);
            Add<BoltController>(bolt).gateDoors = doors;
        }
        // GateQuest is added only after the doors and bolts exist under the gate.
        Add<GateQuest>(gate);
        return gate;
    }

    static GameObject AddGlass(string name, Vector3 position)
    {
        // The parent, "Window " plus the pane name, carries the break sound. The pane returned
        // below is its child.
        var window = Obj("Window " + name);
        window.transform.position = position;
        Add<AudioSource>(window).clip = Clip("GlassBreak");
        var pane = Obj(name, window.transform);
        Add<MeshRenderer>(pane);
        Add<BoxCollider>(pane).size = new Vector3(1f, 1f, 0.05f);
        // The trigger box is 1.1 by 1.1 by 0.3 around the solid 0.05-thick pane. It reaches 0.15
        // to each side against the pane's 0.025, so a body enters the trigger before it touches
        // the glass.
        var trigger = Add<BoxCollider>(pane);
        trigger.isTrigger = true;
        trigger.size = new Vector3(1.1f, 1.1f, 0.3f);
        Add<Animator>(pane);
        Obj("NoisePoint", pane.transform);
        // Shard1 and Shard2 each get a Rigidbody of their own.
        for (int i = 1; i <= 2; i++)
        {
            var shard = Obj("Shard" + i, pane.transform);
            Add<MeshRenderer>(shard);
            Add<Rigidbody>(shard);
        }
        Add<BrokenGlass>(pane);
        return pane;
    }

    // ---- The UI: what UIElementsController, Tutorial, Inventory, PlayerController, ShopController,
    // GameOverHelper, SettingsController and BinocularsHelper find, with the buttons bound.
    static void BuildUI(PlayerController player, Doors eventDoor, InitFirstNight night)
    {
        var canvas = UIObj("Canvas").transform;
        var ui = Add<UIElementsController>(Obj("UIElementsController"));
        // The interact list starts empty.
        ui._interactButtonsList = new List<Button>();
        ui.sitDownImage = BlankSprite("Sprites/SitDown");
        ui.standUpImage = BlankSprite("Sprites/StandUp");
        var tutorial = Add<Tutorial>(Obj("Tutorial"));

        UIObj("UIBlockPanel", canvas).AddComponent<Image>();
        PressRelease(UIButton("Jump", canvas), player.Jump, player.EndJump);
        // The PushPull button also gets a second listener that turns off the tutorial's push-pull
        // hint.
        UIButton("PushPull", canvas, player.TakeInHand).onClick.AddListener(tutorial.DisablePushPullHint);
        UIButton("DoorInteract", canvas, player.OpenDoor).onClick.AddListener(player.OpenLock);
        PressRelease(UIButton("ThrowMapObj", canvas), player.StartPress, player.EndPress);
        // Several buttons here are created with no handler, because they only need to exist under
        // their names.
        UIButton("InteractBtn", canvas);
        UIButton("FireBtn", canvas, () =>
        {
            // Unity objects test false once destroyed. With nothing in hand, or with a held object
            // that has no Trap, the button fires. With a trap in hand, it recharges the trap.
            if (PlayerController._objInHands && PlayerController._objInHands.GetComponent<Trap>()) player.RechargeTrap();
            else player.Fire();
        });
        UIButton("MyDoorButton", canvas);
        // TaskBtn opens the task panel and also turns off the tutorial's task hint.
        UIButton("TaskBtn", canvas, ui.OpenTaskSPanel).onClick.AddListener(tutorial.TaskHintDisabler);
        UIButton("NoteBtn", canvas);
        var shopButton = UIButton("ShopButton", canvas);
        UIButton("SecretQuestBtn", canvas);
        UIButton("GlobusBtn", canvas);
        UIButton("BinocularsBtn", canvas);
        UIButton("SitBtn", canvas);
        UIImage("ForceCircle", canvas);
        UIImage("Target", canvas);

        var tasks = UIImage("Tasks", canvas).transform;
        var content = UIObj("Content", tasks).transform;
        UIText("Text", content);
        UIText("VendorText", content, "Find the seller");
        UIButton("CloseTaskPanel", tasks);
        // The lambda reads AdHintsController.Instance when the button is clicked, not when it is
        // built, so the controller only has to exist by then.
        UIButton("HintBtn", tasks, () => AdHintsController.Instance.ShowHintFromButton());

        var chapter = UIImage("ChapterChangePanel", canvas);
        // The chapter-change panel is opaque black.
        chapter.color = new Color(0f, 0f, 0f, 1f);
        var note = UIImage("NotePanel", canvas).transform;
        UIText("NoteText", note);
        UIButton("CloseNotePanel", note);
        var codeLock = UIImage("CodeLockPanel", canvas).transform;
        UIButton("CloseCodeLockPanel", codeLock);
        UIText("PopupText", UIImage("PopupPanel", canvas).transform);
        UIImage("BinocularsView", canvas);
        UIImage("Vignette", canvas);
        var tips = UIImage("RewardedTips", canvas).transform;
        UIButton("CloseRewardedHint", tips);

        // The panel is filled first and then turned off. ui keeps the panel, and its NoAdsBtn
        // opens it through ShowNoAds.
        var noAds = UIImage("NoAdsPanel", canvas).gameObject;
        var buy = UIButton("BuyNoAds", noAds.transform);
        buy.onClick.AddListener(Add<MyPurchaseEventsFromLoading>(buy.gameObject).BuyNoAds);
        UIButton("CloseNoAdsPanel", noAds.transform, () => noAds.SetActive(false));
        noAds.SetActive(false);
        ui.noAdsPanel = noAds;
        ui.noAdsBtn = UIButton("NoAdsBtn", canvas, ui.ShowNoAds);

        // Tutorial's hints; the joystick (its stick shown where the axes put it) for the joystick hint.
        foreach (string hint in new[] { "PushPullHint", "JoyHint", "CamMoveHint", "TaskHint", "HearingHint", "InvSlotHint" })
            UIImage(hint, canvas);
        // GameObject.Find finds only active objects. The hint was created just above and is still
        // active, so the lookup succeeds.
        Add<HideUIPanel>(GameObject.Find("InvSlotHint"));   // a tap on it hides it
        var joystick = UIObj("Joystick", canvas);
        // The stick is a child image of the joystick. JoystickView moves it every frame.
        Add<JoystickView>(joystick).stick = UIImage("Stick", joystick.transform).rectTransform;

        // PlayerController's noise meter: its images are its children, in name order.
        var meter = UIImage("VolumeMeter", canvas).transform;
        // The meter's children are named Noise1 to Noise3, so their name order and their child
        // order agree.
        for (int i = 1; i <= 3; i++) UIImage("Noise" + i, meter);

        // The inventory grid: slots Slot1..Slot8, each an image with a count text.
        var grid = UIObj("Inventory", canvas);
        Add<GridCounter>(grid);
        // There are eight slots, Slot1 to Slot8. Each holds a "Count" text and a UIInventorySlot
        // with deltaY 20.
        for (int i = 1; i <= 8; i++)
        {
            var slot = UIImage("Slot" + i, grid.transform).gameObject;
            UIText("Count", slot.transform);
            Add<UIInventorySlot>(slot).deltaY = 20f;
        }

        BuildShop(canvas, shopButton);

        var over = Obj("GameOverHelper");
        Add<VideoPlayer>(over);
        var gameOver = Add<GameOverHelper>(over);
        // The panel stays active so GameOverHelper.Start finds its video image (transparent until the video
        // plays; the script makes it white); the crosspromo is what the script hides and shows.
        var overPanel = UIImage("GameOverPanel", canvas).gameObject;
        // The video image starts fully transparent (alpha 0) inside a panel that stays active.
        UIObj("Video", overPanel.transform).AddComponent<RawImage>().color = new Color(1f, 1f, 1f, 0f);
        gameOver.GameOverPanel = overPanel;
        gameOver.EventDoors = eventDoor;
        gameOver.FacebookButton = UIButton("FacebookButton", overPanel.transform);
        gameOver.ToMenu = UIButton("ToMenu", overPanel.transform);
        gameOver.crosspromo = UIImage("Crosspromo", overPanel.transform).gameObject;

        // SettingsController gets the panel while it is still active. The panel is then hidden.
        var settingsPanel = UIImage("SettingsPanel", canvas).gameObject;
        Add<SettingsController>(Obj("SettingsController")).SettingsPanel = settingsPanel;
        settingsPanel.SetActive(false);
    }

    static void BuildShop(Transform canvas, Button shopButton)
    {
        var shop = Add<ShopController>(Obj("ShopController"));
        shop.ShopButton = shopButton;
        var panel = UIImage("ShopPanel", canvas).gameObject;
        shop.ShopPanel = panel;
        shop.CloseButton = UIButton("CloseShop", panel.transform);
        shop.BuyButton = UIButton("Buy", panel.transform);
        shop.LeftArrowButton = UIButton("LeftArrow", panel.transform);
        shop.RightArrowButton = UIButton("RightArrow", panel.transform);
        shop.PriceText = UIObj("Price", panel.transform).AddComponent<TextMeshProUGUI>();
        shop.Content = (RectTransform)UIObj("Content", panel.transform).transform;
        // The content is 1000 wide for each item name but one. With five names, for example, it is
        // 4000 wide; with one name it is 0 wide.
        shop.Content.sizeDelta = new Vector2(1000f * (Constants.ItemNames.Length - 1), 0f);
        shop.AdsButton = UIButton("AdsButton", panel.transform);
        shop.AppleShopBtn = UIButton("AppleShopBtn", panel.transform);
        var message = UIImage("MessagePanel", panel.transform).gameObject;
        shop.MessagePanel = message;
        shop.MessageText = UIText("MessageText", message.transform);
        shop.AdsButtonFromMsg = UIButton("AdsButtonFromMsg", message.transform);
        // The message panel's close button hides the panel itself. The panel starts hidden.
        UIButton("CloseMessage", message.transform, () => message.SetActive(false));
        message.SetActive(false);
        var apples = UIImage("AppleShopPanel", panel.transform).gameObject;
        shop.appleShopPanel = apples;
        shop.AppleBuyBtn = UIButton("AppleBuyBtn", apples.transform);
        UIButton("CloseAppleShop", apples.transform, () => apples.SetActive(false));
        apples.SetActive(false);
        // The shop panel is hidden last, after its message and apple sub-panels were turned off.
        panel.SetActive(false);
    }

    // ---- Helpers for tests: objects the way the level holds them.

    // A door (tag Door) with a solid box and the "default" child its nav obstacle goes on;
    // locked doors open with `key` in the hands.
    public static GameObject AddDoor(string name, Vector3 position, bool locked = false, GameObject key = null)
    {
        // The door is a 1 by 2 by 0.1 solid box. Doors gets the locked flag and the key as given.
        // An unlocked door with a null key is the default.
        var go = Solid(name, position, new Vector3(1f, 2f, 0.1f));
        go.tag = "Door";
        // The door keeps an empty child named "default".
        Obj("default", go.transform);
        var door = Add<Doors>(go);
        door.isDoor = true;
        door.locked = locked;
        door.key = key;
        return go;
    }

    // An inventory item as the level and Resources/InventoryItems hold it: the name decides the tag
    // (Apple, Battery, StickyBullet, SoundTrap, ElectroTrap, IceTrap, else InvObj) and the extra part
    // (Blaster, Shocker, StickyGun, the traps' Trap).
    public static GameObject AddItem(string name, Vector3 position)
    {
        var go = Obj(name);
        go.transform.position = position;
        // The name set here is what MakeItem reads to choose the tag, the parts and the
        // InventoryItem name.
        return MakeItem(go);
    }

    public static GameObject AddApple(Vector3 position)
    {
        return AddItem("Apple", position);
    }

    public static GameObject AddTrap(TrapType type, Vector3 position)
    {
        // Any TrapType other than SoundTrap or ElectroTrap builds "IceTrap". MakeItem then gives
        // that item the type CryoTrap, so an IceTrap request comes back as CryoTrap.
        return AddItem(type == TrapType.SoundTrap ? "SoundTrap" : type == TrapType.ElectroTrap ? "ElectroTrap" : "IceTrap", position);
    }

    // A carried object (tag MapObj) with its hand points for IK.
    public static GameObject AddMapObj(string name, Vector3 position)
    {
        // y plus the 0.5 box's half height places the object's bottom relative to the ground. The
        // box at y 0.25 rests on it.
        var go = Solid(name, position, new Vector3(0.5f, 0.5f, 0.5f));
        go.tag = "MapObj";
        Add<Rigidbody>(go);
        Add<Animator>(go);
        // The hand points at ±0.25 lie on the box's side faces, half of its 0.5 width.
        Obj("RightHand", go.transform).transform.localPosition = new Vector3(0.25f, 0f, 0f);
        Obj("LeftHand", go.transform).transform.localPosition = new Vector3(-0.25f, 0f, 0f);
        Add<MapObj>(go);
        return go;
    }

    static GameObject MakeItem(GameObject go)
    {
        // MakeItem works from the object's name, so it gives the same result for a Resources
        // object and for one from AddItem.
        string name = go.name;
        bool trap = name == "SoundTrap" || name == "ElectroTrap" || name == "IceTrap";
        bool stack = trap || name == "Apple" || name == "Battery" || name == "StickyBullet";
        // The stackable kinds are tagged with their own name, so "Battery" is tagged "Battery".
        // Every other item, for example "GoldKey", is tagged "InvObj".
        go.tag = stack ? name : "InvObj";
        Add<BoxCollider>(go).size = new Vector3(0.3f, 0.3f, 0.3f);
        Add<MeshRenderer>(go);
        Add<Rigidbody>(go);
        Add<Animator>(go);
        // Blaster, Shocker and StickyGun each get the component of the same name; the other items
        // get no extra part.
        if (name == "Blaster") Add<Blaster>(go);
        if (name == "Shocker") Add<Shocker>(go);
        if (name == "StickyGun") Add<StickyGun>(go);
        if (trap)
        {
            // Each trap gets a 3-radius trigger sphere next to its 0.3 solid box.
            var sphere = Add<SphereCollider>(go);
            sphere.isTrigger = true;
            sphere.radius = 3f;
            // SoundTrap gets an empty child under this exact name. The other two traps get an
            // "Effect" particle system instead.
            if (name == "SoundTrap") Obj("Cube.002_Cube.004", go.transform);
            else Add<ParticleSystem>(Obj("Effect", go.transform));
            var t = Add<Trap>(go);
            t.trapType = name == "SoundTrap" ? TrapType.SoundTrap : name == "ElectroTrap" ? TrapType.ElectroTrap : TrapType.CryoTrap;
            t.warningSignal = Clip("TrapWarning");
            // The trap's sound clip is named after the item, for example "IceTrapSound".
            t.trapSound = Clip(name + "Sound");
        }
        var item = Add<InventoryItem>(go);
        item._name = name;                                  // as the editor's OnValidate keeps it on prefabs
        item._sprite = BlankSprite("InventorySprites/" + name);
        return go;
    }

    static GameObject Solid(string name, Vector3 position, Vector3 size)
    {
        var go = Obj(name);
        go.transform.position = position;
        // The box collider gets the full size given, centred on the object's position.
        Add<BoxCollider>(go).size = size;
        Add<MeshRenderer>(go);
        return go;
    }

    static GameObject Trigger(string name, Vector3 position, Vector3 size)
    {
        var go = Obj(name);
        go.transform.position = position;
        var box = Add<BoxCollider>(go);
        box.size = size;
        box.isTrigger = true;
        go.layer = IgnoreRaycast;                       // a zone: rays pass through it
        return go;
    }

    static GameObject Placeholder(string name, Vector3 position)
    {
        // A placeholder is a 0.3 solid box with an Animator.
        var go = Solid(name, position, new Vector3(0.3f, 0.3f, 0.3f));
        Add<Animator>(go);
        return go;
    }

    // AdHintsController reads a lock's parent's active flag (the lock's panel).
    static GameObject LockPlaceholder(string name, Vector3 position)
    {
        var holder = Obj(name + "Holder");
        var go = Placeholder(name, position);
        // Passing true keeps the placeholder's given world position inside its holder.
        go.transform.SetParent(holder.transform, true);
        return go;
    }

    static void QuestObj(QuestController qc, int quest, GameObject obj)
    {
        // The quest index must already exist in _questsObjects. Build fills that list from
        // Constants.Quests before it calls this.
        qc._questsObjects[quest]._questObjects.Add(new QuestObject { _questObject = obj });
    }

    static void PressRelease(Button button, Action down, Action up)
    {
        // The button keeps its own click handling. PressRelease adds separate actions for pointer
        // down and pointer up.
        var pr = Add<PressRelease>(button.gameObject);
        pr.down = down;
        pr.up = up;
    }
}

// The scene's press-and-release wiring of a button (as an event trigger would: pointer down, pointer up).
public class PressRelease : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Action down;
    public Action up;

    public void OnPointerDown(PointerEventData eventData)
    {
        // An inactive object or a disabled component ignores the press. An action left null is
        // skipped.
        if (isActiveAndEnabled) down?.Invoke();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Unity's EventSystem sends pointer up to the object that got the pointer down, so the
        // release reaches this button even when the pointer is lifted elsewhere.
        if (isActiveAndEnabled) up?.Invoke();
    }
}

// The on-screen joystick's stick: shown where the joystick axes put it (the host sets the axes).
public class JoystickView : MonoBehaviour
{
    public RectTransform stick;
    /// <summary>
    /// The radius is in the canvas's anchored units. It scales both axes alike.
    /// </summary>
    public float radius = 50f;

    void Update()
    {
        // Each axis is multiplied by the radius. Horizontal 1 and Vertical 0 put the stick at (50,
        // 0). Both axes at 1 put it at (50, 50), outside the 50 circle, because the position is
        // not clamped.
        stick.anchoredPosition = new Vector2(CnInputManager.GetAxis("Horizontal"), CnInputManager.GetAxis("Vertical")) * radius;
    }
}
