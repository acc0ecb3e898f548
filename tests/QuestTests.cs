/*
 * Drives the playable level through simulated input to check doors, a drawer, the neighbor walking
 * through doors, the quest chain across two chapters, resuming a saved game, quest objects that
 * blink, the globe and secret quest, notes, and the next-level door. Most tests call Level to seed
 * PlayerPrefs so the level opens straight into a chosen quest and chapter. The player is then
 * moved by setting his transform, the camera is aimed by feeding one frame of touch-pad axis
 * through Look, and UI buttons are pressed through UIElementsController. Assertions read shared
 * singletons and PlayerPrefs, so each test loads its scene first. TapThrough gets past the loading
 * scene that lies between levels.
 */
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static SceneKit;

// Doors, the quest chain and its chapters, globe and secret quest, notes, the next-level door.
public class QuestTests : GameTest
{
    static UIElementsController UI => UIElementsController.Instance;
    /// <summary>
    /// Number of the quest QuestController is running now; the chain test compares it with the
    /// saved "CurrentQuest".
    /// </summary>
    static int Quest => QuestController.Instance._activeQuest.questNumber;
    /// <summary>
    /// Name of the clip on the main music source, which tells the day, night and house music apart.
    /// </summary>
    static string Music => AudioController.Instance.mainSource.clip.name;

    // A level whose tutorial is done, so the saved quest starts at once.
    static void Level(int quest = 0, int chapter = 1)
    {
        PlayerPrefs.SetInt("Tutorial", 2);
        PlayerPrefs.SetInt("CurrentQuest", quest);
        PlayerPrefs.SetInt("currentChapter", chapter);
        SceneController.preSceneName = "MainMenu";                   // started from the menu
        Load("SimpleGameLevel", 3);
    }

    // The player stands at (x, z), turns by `turn` degrees and looks `pitch` degrees down, on the touch pad.
    static void Look(float x, float z, float pitch = 0f, float turn = 0f)
    {
        PlayerController._playerTransform.position = new Vector3(x, 0.75f, z);
        // Camera pitch comes in the 0 to 360 range, so angles above 180 are folded to negative:
        // 350 reads as -10.
        float now = PlayerController._firstPersonController.m_Camera.transform.localEulerAngles.x;
        if (now > 180f) now -= 360f;
        // The axis gets half the wanted change, with the sign flipped: looking level (now 0) and
        // asking for pitch 50 gives -25.
        CnInputManager.SetAxis("Vertical_M", (now - pitch) / 2f);
        CnInputManager.SetAxis("Horizontal_M", turn / 2f);
        EngineHost.Step();
        // The axes are zeroed after a single step so the turn happens once, and two more steps let
        // the scene react to the new view before a button is pressed.
        CnInputManager.SetAxis("Vertical_M", 0f);
        CnInputManager.SetAxis("Horizontal_M", 0f);
        EngineHost.Step(2);
    }

    static void LookAndClick(float x, float z, Button button, float pitch = 0f, float turn = 0f)
    {
        Look(x, z, pitch, turn);
        Click(button);
        // 1.5 s lets the clicked action (a door swing, a popup, a pick-up) finish before the
        // caller asserts.
        EngineHost.RunSeconds(1.5f);
    }

    static void Walk(float x, float z)
    {
        PlayerController._playerTransform.position = new Vector3(x, 0.75f, z);
        // Three steps let anything placed at the new spot react, which is how the chain test moves
        // from one quest to the next.
        EngineHost.Step(3);
    }

    // The loading screen: wait for the tap prompt, tap, and let the next scene start.
    static void TapThrough()
    {
        // Steps until the loading scene shows TapPanel, for at most 2000 frames.
        for (int i = 0; i < 2000 && GameObject.Find("TapPanel") == null; i++) EngineHost.Step();
        // Calls the panel's click handler directly instead of routing a touch through the event
        // system.
        GameObject.Find("TapPanel").GetComponent<TapPanel>().OnPointerClick(new PointerEventData(null));
        EngineHost.Step(2);
    }

    [Fact]
    public void LockedDoorOpensOnlyWithItsKeyInHandsThenCloses()
    {
        Level();
        // The key lies low at (15, 1), in reach of a player at z 0 who looks 50 degrees down.
        var key = LevelScene.AddItem("MedKey", new Vector3(15f, 0.15f, 1f));
        // A locked door 1.5 units ahead of a player at z 10.5, with this key as its key.
        var door = LevelScene.AddDoor("LockedDoor", new Vector3(15f, 1f, 12f), true, key).GetComponent<Doors>();

        LookAndClick(15f, 10.5f, UI._doorInteract);
        Assert.False(door.opened);
        Assert.Equal("Locked", UI.PopupText.text);

        LookAndClick(15f, 0f, UI._pushPullButton, pitch: 50f);       // the key into the inventory
        // A tap on the first inventory slot puts the picked-up key into the hands.
        Inventory._inventory._uiSlots[0].OnPointerClick(new PointerEventData(null));
        Assert.Same(key, PlayerController._objInHands);
        LookAndClick(15f, 10.5f, UI._doorInteract);
        Assert.True(door.opened);
        Assert.False(door.locked);
        // Opening swings the door to 90 degrees about y and clears its lock.
        Assert.Equal(90f, door.transform.eulerAngles.y, 1);

        // A second interact closes it, back to 0 degrees.
        LookAndClick(15f, 10.5f, UI._doorInteract);
        Assert.False(door.opened);
        Assert.Equal(0f, door.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void BoltLockedGateStaysShutUntilItsBoltIsOpened()
    {
        // Quest 1 starts with the gate named Right held shut by its bolt.
        Level(1);
        var gate = GameObject.Find("Right").GetComponent<Doors>();
        LookAndClick(0.5f, 8.5f, UI._doorInteract);
        Assert.False(gate.opened);
        Assert.Equal("Locked", UI.PopupText.text);

        LookAndClick(0.1f, 8f, UI._doorInteract, pitch: 4f);          // the bolt, a little below the eyes
        Assert.False(GameObject.Find("FirstGateLock").GetComponent<BoltController>().boltLocked);
        LookAndClick(0.5f, 8.5f, UI._doorInteract);
        Assert.True(gate.opened);
    }

    [Fact]
    public void DrawerSlidesOutAndBack()
    {
        Level();
        var go = Obj("Drawer");
        // Tagged Door, because the test works it with the door interact button.
        go.tag = "Door";
        go.transform.position = new Vector3(15f, 1.35f, 2f);
        Add<BoxCollider>(go).size = new Vector3(0.5f, 0.2f, 0.5f);
        var drawer = Add<DrawerController>(go);
        // Only the open position is set; the drawer comes back to its starting z of 2, which the
        // last assert checks.
        drawer.openedPos = new Vector3(15f, 1.35f, 1.5f);

        LookAndClick(15f, 0.5f, UI._doorInteract);
        Assert.True(drawer.opened);
        Assert.Equal(1.5f, go.transform.position.z, 2);
        LookAndClick(15f, 0.5f, UI._doorInteract);
        Assert.False(drawer.opened);
        Assert.Equal(2f, go.transform.position.z, 2);
    }

    // The neighbor walks from his start to his chapter points through a door across his way.
    [Theory]
    [InlineData(false, false, true)]
    [InlineData(false, true, false)]    // a bolt-locked door keeps him out
    [InlineData(true, true, true)]      // a gate he opens even bolted
    public void NeighborOpensDoorsHeWalksThroughAndSlowsDown(bool gate, bool bolted, bool opens)
    {
        Level();
        var go = LevelScene.AddDoor("WideDoor", new Vector3(0f, 1f, 28f));
        // Widened to 14 units so the door spans the neighbor's way.
        go.GetComponent<BoxCollider>().size = new Vector3(14f, 2f, 0.1f);
        var door = go.GetComponent<Doors>();
        door.isGate = gate;
        door.boltLocked = bolted;
        // The neighbor's navigation agent; a drop in its speed shows he reached the door.
        var agent = EnemyController._enemyController._agent;
        // Starts above any real speed, so the first reading always replaces it.
        float slowest = 99f;
        for (int i = 0; i < 150; i++)
        {
            EngineHost.Step();
            if (i > 30) slowest = Mathf.Min(slowest, agent.speed);    // once he walks (his first second is slow)
        }
        Assert.Equal(opens, door.opened);
        // In all three cases he slows to 0.1 or less at the door, whether it opens or not.
        Assert.True(slowest <= 0.1f, "speed at the door " + slowest);
    }

    [Fact]
    public void QuestsRunInOrderEachFinishedByItsScriptThroughTheNight()
    {
        Level();
        EngineHost.RunSeconds(5f);                                     // the level's opening fade is over
        // The live quest, the saved quest and the objective text must all agree.
        void Is(int quest)
        {
            Assert.Equal(quest, Quest);
            Assert.Equal(quest, PlayerPrefs.GetInt("CurrentQuest"));
            Assert.Equal(Constants.Quests[quest].Objective, UI._taskText.text);
        }
        Is(0);
        LookAndClick(0.5f, 8.5f, UI._doorInteract);                   // try the gate
        Is(1);
        Walk(10f, 10f);                                                // over the fence
        Is(2);
        Walk(0f, 16f);                                                 // the cinematic
        // The cinematic ends quest 2 on its own; this waits up to 60 s in 1 s chunks and stops as
        // soon as the quest changes.
        for (int i = 0; i < 60 && Quest == 2; i++) EngineHost.RunSeconds(1f);
        Is(3);
        LookAndClick(0.1f, 8f, UI._doorInteract, pitch: 4f);          // the bolt: escape
        Is(4);
        // After quest 4 it is still chapter 1, with day music.
        Assert.Equal(1, PlayerPrefs.GetInt("currentChapter"));
        Assert.Equal("DayMusic", Music);

        LookAndClick(-10f, -1.5f, UI._myHomeDoor);                     // home: the chapter ends
        // Going home saves chapter 2 and quest 5 at once, before the fade is over.
        Assert.Equal(2, PlayerPrefs.GetInt("currentChapter"));
        Assert.Equal(5, PlayerPrefs.GetInt("CurrentQuest"));
        Assert.True(UI.chapterChangePanel.gameObject.activeSelf);      // the fade
        EngineHost.RunSeconds(5f);
        Is(5);
        Assert.Equal("NightMusic", Music);
        // Every neighbor point now hangs under the parent named 2.
        Assert.All(EnemyPoints.PointsList, p => Assert.Equal("2", p.parent.name));
        // Night locks the second gate's bolt and puts the player back at the origin.
        Assert.True(GameObject.Find("SecondGateLock").GetComponent<BoltController>().boltLocked);
        Assert.True(Vector3.Distance(new Vector3(0f, 0.75f, 0f), PlayerController._playerTransform.position) < 0.01f);

        Walk(0f, 42f); Is(6);                                          // into the house
        Assert.Equal("HouseNightMusic", Music);
        Walk(0f, 48f); Is(7);                                          // the monitors
        Walk(5f, 48f); Is(8);                                          // the blue card
        Walk(8f, 48f); Is(9);                                          // the green card
        Walk(11f, 48f);                                                // the valve: nothing follows
        Is(9);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FinishQuestStartsTheNextShownOrSilent(bool show)
    {
        Level(1);
        EngineHost.RunSeconds(3.5f);                                   // the first objective's popup is gone
        // Finishes quest 1 by hand; the task text shows quest 2's objective either way, and the
        // popup repeats it only when show is true and stays empty otherwise.
        QuestController.Instance.FinishQuest(show);
        Assert.Equal(2, Quest);
        Assert.Equal(Constants.Quests[2].Objective, UI._taskText.text);
        Assert.Equal(show ? Constants.Quests[2].Objective : "", UI.PopupText.text);
    }

    // Continue from the menu goes through the loading screen into the saved quest and its chapter.
    [Theory]
    [InlineData(3, 1, "DayMusic")]
    [InlineData(7, 2, "HouseNightMusic")]
    public void ContinueResumesTheSavedQuestAndChapter(int quest, int chapter, string music)
    {
        PlayerPrefs.SetInt("Tutorial", 2);
        PlayerPrefs.SetInt("CurrentQuest", quest);
        PlayerPrefs.SetInt("currentChapter", chapter);
        Load("MainMenu");
        // Continue leads to the loading scene, and one step lets it load before the wait for the
        // tap prompt.
        Click(GameObject.Find("Continue").GetComponent<Button>());
        EngineHost.Step();
        TapThrough();
        // 2 s for the level to set up the saved quest.
        EngineHost.RunSeconds(2f);
        Assert.Equal("SimpleGameLevel", SceneController.ActiveSceneName());
        Assert.Equal(quest, Quest);
        // Quest 3 of chapter 1 plays day music, quest 7 of chapter 2 the house night music.
        Assert.Equal(music, Music);
        Assert.All(EnemyPoints.PointsList, p => Assert.Equal(chapter.ToString(), p.parent.name));
    }

    // The card and valve quests' objects blink until something is taken into the hands during that quest.
    [Theory]
    [InlineData(7, "BlueCard")]
    [InlineData(8, "GreenCard")]
    [InlineData(9, "Valve")]
    public void QuestObjectStopsBlinkingWhenSomethingIsTaken(int quest, string name)
    {
        // Chapter 2, straight into the card or valve quest.
        Level(quest, 2);
        var blink = GameObject.Find(name).GetComponent<Animator>();
        Assert.True(blink.GetBool("Blinked"));
        var cam = PlayerController._firstPersonController.m_Camera.transform;
        // A crate 1.5 ahead of the camera, so the push-pull button takes it into the hands.
        LevelScene.AddMapObj("Crate", cam.position + cam.forward * 1.5f);
        // Two steps let the view find the crate before the press.
        EngineHost.Step(2);
        Click(UI._pushPullButton);
        EngineHost.Step();
        Assert.False(blink.GetBool("Blinked"));
    }

    [Fact]
    public void GlobeDiscoversTheMapThatTheSecretQuestNeeds()
    {
        Level();
        // Before the globe, the secret quest object only asks for the map, and SecretQuest stays
        // 0.
        LookAndClick(8f, 6.5f, UI._secretQuestButton, pitch: 15f);
        Assert.Equal("You need the universe map", UI.PopupText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("SecretQuest"));

        // The globe sets SecretQuest to 1; the secret quest then finishes and sets it to 2.
        LookAndClick(8f, 2.5f, UI._globusButton, pitch: 15f);
        Assert.Equal(1, PlayerPrefs.GetInt("SecretQuest"));
        LookAndClick(8f, 6.5f, UI._secretQuestButton, pitch: 15f);
        Assert.Equal("Secret quest complete!", UI.PopupText.text);
        Assert.Equal(2, PlayerPrefs.GetInt("SecretQuest"));
    }

    [Fact]
    public void NoteButtonShowsTheNoteAndCloseHidesIt()
    {
        Level();
        LookAndClick(-8f, 2.5f, UI._noteButton, pitch: 14f);
        Assert.True(UI.notePanel.activeSelf);
        Assert.Equal("The neighbor keeps his keys in the house.", UI.notePanelText.text);
        Click(UI.closeNotePanel);
        Assert.False(UI.notePanel.activeSelf);
    }

    // Out through the next-level door and back through Level_2's: one load per door; coming back at
    // night keeps the player where the level puts him instead of the start point.
    [Fact]
    public void NextLevelDoorLoadsLevel2OnceAndComingBackKeepsThePlayer()
    {
        // Night of chapter 2, quest 5.
        Level(5, 2);
        EngineHost.RunSeconds(1f);                                     // the night set-up has placed the player
        int loads = 0;
        // Counts scene unloads; one door use should unload the level exactly once.
        UnityEngine.SceneManagement.SceneManager.sceneUnloaded += s => loads++;
        Look(0f, -8.5f, turn: 180f);
        Click(UI._doorInteract);
        // A second press right after the first must not start another load.
        Click(UI._doorInteract);
        EngineHost.Step(5);
        Assert.Equal(1, loads);
        Assert.Equal("Loading", SceneController.ActiveSceneName());
        Assert.Equal("Level_2", SceneController.loadedLevelName);
        // fromGame is set; ShopAdsTests ties this flag to skipping the level-start interstitial.
        Assert.True(SceneController.fromGame);
        TapThrough();
        Assert.Equal("Level_2", SceneController.ActiveSceneName());

        EngineHost.RunSeconds(2f);
        Look(0f, -8.5f, turn: 180f);
        Click(UI._doorInteract);
        // Taps any prompt that shows until the level is active again, for at most 2000 steps.
        for (int i = 0; i < 2000 && SceneController.ActiveSceneName() != "SimpleGameLevel"; i++)
        {
            EngineHost.Step();
            var tap = GameObject.Find("TapPanel");
            if (tap) tap.GetComponent<TapPanel>().OnPointerClick(new PointerEventData(null));
        }
        // The start point is moved off the origin, so a player found at the origin afterwards was
        // placed by the night set-up and not by the start point.
        GameObject.Find("StartPoint").transform.position = new Vector3(0f, 0.75f, 5f);
        EngineHost.RunSeconds(3f);
        Assert.Equal(5, Quest);
        Assert.True(Vector3.Distance(new Vector3(0f, 0.75f, 0f), PlayerController._playerTransform.position) < 0.01f);
    }
}
