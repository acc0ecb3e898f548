using System.Collections.Generic;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

// The neighbor, the cop, being caught, the probe, the turret.
public class EnemyTests : GameTest
{
    public EnemyTests() { PlayerController.dangerousZone = false; }

    static EnemyController N => EnemyController._enemyController;
    static CopController Cop => CopController.copController;
    static Transform P => PlayerController._playerTransform;

    static void StartLevel(int quest = 3)
    {
        PlayerPrefs.SetInt("Tutorial", 2);
        PlayerPrefs.SetInt("CurrentQuest", quest);
        Load("SimpleGameLevel", 2);
    }

    static void Put(Vector3 feet) { P.position = feet + Vector3.up * 0.75f; }

    static GameObject Box(string name, Vector3 at, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.position = at;
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    static void Stand(Transform t, Vector3 at, Vector3 facing)
    {
        t.position = at;
        t.rotation = Quaternion.LookRotation(facing);
    }

    static void Fling(GameObject go, Vector3 velocity) { go.GetComponent<Rigidbody>().velocity = velocity; }

    [Fact]
    public void NeighborPatrolsSeesPursuesAndJumpsALink()
    {
        StartLevel();
        for (int i = 0; i < 400 && N._state != EnemyState.Waiting; i++) EngineHost.Step();
        Assert.Contains(EnemyPoints.PointsList, p => p.parent.name == "1" && Vector3.Distance(p.position, N.transform.position) < 0.2f);

        // A link across his way (a fence jump); the player stands in the yard beyond it, in his view.
        Vector3 at = N.transform.position, f = N.transform.forward;
        var link = new GameObject("FenceLink").AddComponent<OffMeshLink>();
        link.startTransform = new GameObject("Start").transform;
        link.endTransform = new GameObject("End").transform;
        link.startTransform.position = at + f * 4;
        link.endTransform.position = at + f * 6;
        link.gameObject.AddComponent<OffMeshController>();
        Put(at + f * 10);
        EngineHost.Step(2);
        Assert.Equal(EnemyState.Pursuit, N._state);

        float lift = 0;
        bool onLink = false;
        for (int i = 0; i < 90; i++)
        {
            EngineHost.Step();
            onLink |= N._agent.isOnOffMeshLink;
            lift = Mathf.Max(lift, N.transform.Find("neiborgh").localPosition.y);
        }
        Assert.True(onLink);
        Assert.True(lift > 0.5f);
        Assert.True(Vector3.Dot(N.transform.position - at, f) > 6);
    }

    // Pursuit starts only for a player seen within 20 units, in the yard, from quest 3 on.
    [Theory]
    [InlineData(0, 40, 32, false, 3, true)]
    [InlineData(0, 40, 32, true, 3, false)]   // behind a wall
    [InlineData(0, 40, 18, false, 3, false)]  // 22 units away
    [InlineData(0, 40, 48, false, 3, false)]  // behind his back
    [InlineData(4, 18, 8, false, 3, false)]   // outside the yard
    [InlineData(0, 40, 32, false, 2, false)]  // before quest 3
    public void NeighborPursuesOnlyASeenPlayerInTheYard(float x, float nz, float pz, bool wall, int quest, bool pursues)
    {
        StartLevel(quest);
        if (wall) Box("Wall", new Vector3(x, 1, (nz + pz) / 2), new Vector3(2, 2, 0.2f));
        Stand(N.transform, new Vector3(x, 0, nz), Vector3.back);
        Put(new Vector3(x, 0, pz));
        EngineHost.Step();
        Assert.Equal(pursues, N._state == EnemyState.Pursuit);
    }

    // A loud impact calls him only while the player is in the yard, from quest 3 on.
    [Theory]
    [InlineData(true, 3, true)]
    [InlineData(false, 3, false)]
    [InlineData(true, 2, false)]
    public void NoiseCallsTheNeighborOnlyWhileThePlayerIsInTheYard(bool inYard, int quest, bool called)
    {
        StartLevel(quest);
        Put(new Vector3(0, 0, inYard ? 45 : 0));
        Box("Wall", new Vector3(10, 1, 30), new Vector3(1, 2, 4));
        Fling(LevelScene.AddMapObj("Crate", new Vector3(8, 1, 30)), new Vector3(9, 0, 0));
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(called, N._state == EnemyState.MoveToNoise);
    }

    // A thrown crate dizzies, a shock shot shocks, a cryo shot freezes; both get up after 15 s.
    [Theory]
    [InlineData("crate")]
    [InlineData("shock")]
    [InlineData("cryo")]
    public void HitsStopTheNeighborAndTheCopForAWhile(string kind)
    {
        StartLevel();
        var pc = PlayerController._playerController;
        foreach (var who in new[] { N.transform, Cop.transform })
        {
            Vector3 at = who.position + new Vector3(-2, 1, 0);
            var shot = kind == "crate" ? LevelScene.AddMapObj("Crate", at)
                : Object.Instantiate(kind == "shock" ? pc.LightningBulletPrefab : pc.CryoBulletPrefab, at, Quaternion.identity);
            Fling(shot, new Vector3(20, 0, 0));
        }
        EngineHost.RunSeconds(1);
        Vector3 n = N.transform.position, c = Cop.transform.position;
        EngineHost.RunSeconds(10);
        foreach (var a in new[] { N._animator, Cop.copAnimator })
            Assert.True(kind == "cryo" ? !a.enabled : a.GetBool(kind == "crate" ? "Dizzy" : "Shock"));
        Assert.Equal(n, N.transform.position);
        Assert.True(Vector3.Distance(c, Cop.transform.position) < 0.1f);

        EngineHost.RunSeconds(5);
        foreach (var a in new[] { N._animator, Cop.copAnimator })
            Assert.True(a.enabled && !a.GetBool("Dizzy") && !a.GetBool("Shock"));
        Assert.Equal(EnemyState.Pursuit, Cop.currentState);
    }

    // Hit as he sets off or while he runs to the cinematic's point: he stays stunned.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NeighborRunningInTheCinematicStaysStunnedWhenHit(bool running)
    {
        StartLevel(2);
        Stand(N.transform, new Vector3(-15, 0, 30), Vector3.right);
        Put(new Vector3(0, 0, 16));                 // the cinematic: he runs to its point
        for (int i = 0; i < 300 && (N._state != EnemyState.RunToPoint || running && N._agent.speed < 3); i++) EngineHost.Step();
        Fling(LevelScene.AddMapObj("Crate", N.transform.position + new Vector3(-2, 1, 0)), new Vector3(20, 0, 0));
        EngineHost.RunSeconds(0.5f);
        Vector3 n = N.transform.position;
        EngineHost.RunSeconds(10);
        Assert.Equal(EnemyState.Dizzy, N._state);
        Assert.Equal(n, N.transform.position);
    }

    // He gives up within 7 units of the cop, whether the player leaves his sight
    // or stays in his view more than 10 units from the cop.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NeighborGivesUpNearTheCop(bool playerStaysInView)
    {
        StartLevel();
        if (playerStaysInView)
        {   // the cop waits at his last point, 3 s at least; the player stands in the yard, 12.7 from him
            Cop.transform.position = new Vector3(-25, 0, 9.5f);
            Cop.currentPointIndex = 2;
            Cop.StartCorWaitOnPoint();
            Stand(N.transform, new Vector3(-32.5f, 0, 8), new Vector3(1, 0, 1));
            P.position = new Vector3(-19.5f, 0.8f, 21);
        }
        else
        {
            Stand(N.transform, new Vector3(-14, 0, 14), Vector3.right);
            Cop.transform.position = new Vector3(-4, 0, 20);
            Put(new Vector3(4, 0, 14));
        }
        EngineHost.Step(2);
        Assert.Equal(EnemyState.Pursuit, N._state);

        if (!playerStaysInView)
            Put(new Vector3(0, 0, 18));             // within 10 of the cop: out of the neighbor's sight
        EngineHost.RunSeconds(3);
        Assert.Equal(EnemyState.Waiting, N._state);
        if (!playerStaysInView)
            Assert.Single(EngineHost.Log, l => l.StartsWith("Waiting"));   // one wait, one patrol
        Assert.True(Vector3.Distance(N.transform.position, Cop.transform.position) < 7);
        Assert.True(PlayerController._firstPersonController.enabled);
    }

    [Fact]
    public void CopPursuesAPlayerSeenInTheDangerousZone()
    {
        StartLevel();
        CnInputManager.SetAxis("Horizontal", -1);   // run sideways toward the cop's beat
        EngineHost.RunSeconds(3.4f);
        Assert.False(PlayerController.dangerousZone);
        Assert.NotEqual(EnemyState.Pursuit, Cop.currentState);
        EngineHost.RunSeconds(1.2f);
        CnInputManager.SetAxis("Horizontal", 0);
        Assert.True(PlayerController.dangerousZone);
        Assert.Equal(EnemyState.Pursuit, Cop.currentState);
        float d = Vector3.Distance(Cop.transform.position, P.position);
        EngineHost.RunSeconds(1);
        Assert.True(Vector3.Distance(Cop.transform.position, P.position) < d - 1);
        PlayerController.dangerousZone = false;
    }

    // Frozen in pursuit with the player near, he thaws into one pursuit: a crate then stuns him.
    [Fact]
    public void CopThawedInPursuitStaysStunnedWhenHit()
    {
        StartLevel();
        Put(Cop.transform.position + Vector3.forward * 4);   // in his zone, 4 units away
        EngineHost.Step(3);
        Assert.Equal(EnemyState.Pursuit, Cop.currentState);
        Vector3 at = Cop.transform.position + new Vector3(-2, 1, 0);
        Fling(Object.Instantiate(PlayerController._playerController.CryoBulletPrefab, at, Quaternion.identity), new Vector3(20, 0, 0));
        EngineHost.RunSeconds(1);
        for (int i = 0; i < 600 && !Cop.copAnimator.enabled; i++) EngineHost.Step();   // thawed
        Fling(LevelScene.AddMapObj("Crate", Cop.transform.position + new Vector3(-2, 1, 0)), new Vector3(20, 0, 0));
        EngineHost.RunSeconds(0.5f);
        Put(Vector3.zero);                          // the player gets away
        EngineHost.RunSeconds(1);
        Assert.Equal(EnemyState.Dizzy, Cop.currentState);
    }

    [Fact]
    public void CopWalksHisPointsForthAndBack()
    {
        StartLevel();
        var seen = new List<int>();
        for (int i = 0; i < 140; i++)
        {
            EngineHost.RunSeconds(0.5f);
            int k = CopNavPoints.copNavPoints.FindIndex(p => Vector3.Distance(p.position, Cop.transform.position) < 0.6f);
            if (k >= 0 && (seen.Count == 0 || seen[^1] != k)) seen.Add(k);
        }
        Assert.Equal(new[] { 0, 1, 2, 1, 0 }, seen.Take(5));
    }

    // Caught within 2.5 units in pursuit: turned to the pursuer, the failure panel, an ad, the level again.
    [Theory]
    [InlineData(false, 4)]   // the neighbor: quest 3 counts as finished
    [InlineData(true, 3)]
    public void CaughtPlayerIsTurnedAndTheLevelRestarts(bool byCop, int questAfter)
    {
        StartLevel();
        EngineHost.RunSeconds(5);                   // the level's opening fade is over
        Transform t = byCop ? Cop.transform : N.transform;
        Put(t.position + t.forward * 8 + t.right * 2);
        int frames = 0;
        while (PlayerController._firstPersonController.enabled && frames++ < 300) EngineHost.Step();
        float d = Vector3.Distance(t.position, P.position);
        Assert.InRange(d, 2.2f, 2.5f);

        EngineHost.RunSeconds(4);
        Vector3 look = t.position + Vector3.up * 0.75f - P.position;
        Assert.True(Vector3.Angle(P.forward, look) < 5);
        Assert.True(GameObject.Find("ChapterChangePanel").activeSelf);
        EngineHost.RunSeconds(6);
        Assert.Equal("Loading", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("SimpleGameLevel", SceneController.loadedLevelName);
        Assert.Contains(EngineHost.Log, l => l.Contains("interstitial shown"));
        Assert.Equal(questAfter, PlayerPrefs.GetInt("CurrentQuest"));
        PlayerController.dangerousZone = false;
    }

    static ProbeAI Probe => Object.FindObjectOfType<ProbeAI>();

    static void FaceProbe() { Put(Probe.transform.position + Probe.body.transform.forward * 5 + Vector3.left * 1.5f); }

    [Fact]
    public void ProbeRaisesTheAlarmAfterThreeSecondsInView()
    {
        StartLevel();
        Color normal = Probe.podeLight.color;
        FaceProbe();
        EngineHost.RunSeconds(2.5f);
        Assert.Equal(normal, Probe.podeLight.color);
        EngineHost.RunSeconds(1);
        Assert.Equal(Color.red, Probe.podeLight.color);
        Assert.True(Probe.audioSource.isPlaying && Probe.audioSource.clip.name == "Alarm");
        Assert.Single(EngineHost.Log, "Handheld.Vibrate");      // once, not each frame
        Vector3 goal = N._agent.destination;
        Assert.True(new Vector2(goal.x - P.position.x, goal.z - P.position.z).magnitude < 1);

        Put(Vector3.zero);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(normal, Probe.podeLight.color);
        Assert.False(Probe.audioSource.isPlaying);
    }

    [Fact]
    public void ProbeCountdownStartsAgainAfterTheViewIsLost()
    {
        StartLevel();
        Color normal = Probe.podeLight.color;
        FaceProbe();
        EngineHost.RunSeconds(2);
        Put(Vector3.zero);
        EngineHost.RunSeconds(0.5f);
        FaceProbe();
        EngineHost.RunSeconds(2);
        Assert.Equal(normal, Probe.podeLight.color);
        EngineHost.RunSeconds(1.3f);
        Assert.Equal(Color.red, Probe.podeLight.color);
    }

    // A probe guarding its one point sees the player in front, not behind a wall.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ProbeOnOnePointSeesThePlayerOnlyWithoutAWall(bool wall)
    {
        StartLevel();
        Probe.movePoints.RemoveRange(1, 2);         // the point it stands on
        Probe.curPoint = 0;
        EngineHost.RunSeconds(2);
        FaceProbe();
        if (wall) Box("Wall", (Probe.transform.position + P.position) / 2, new Vector3(2, 4, 2));
        EngineHost.RunSeconds(3.5f);
        Assert.Equal(!wall, Probe.podeLight.color.Equals(Color.red));
    }

    [Fact]
    public void TurretFreezesAPlayerWhoComesInRange()
    {
        StartLevel();
        Put(new Vector3(20, 0, 59));                // 9 from the turret: out of its range
        EngineHost.RunSeconds(3);
        Assert.False(PlayerController._playerController.frozen);

        CnInputManager.SetAxis("Vertical", -0.5f);  // step back toward it
        int frames = 0;
        while (!PlayerController._playerController.frozen && frames++ < 150) EngineHost.Step();
        CnInputManager.SetAxis("Vertical", 0);
        var ui = UIElementsController.Instance;
        Assert.True(PlayerController._playerController.frozen);
        Assert.True(ui.uiBlockPanel.activeSelf);
        Assert.False(PlayerController._firstPersonController.CanRotate);
        Assert.True(GameObject.Find("FirstPersonCharacter").GetComponent<GlowEffect>().enabled);

        EngineHost.RunSeconds(4.8f);
        Assert.Single(EngineHost.Log, "Player_Off");  // no more shots while frozen
        EngineHost.RunSeconds(0.3f);
        Assert.False(PlayerController._playerController.frozen);
        Assert.False(ui.uiBlockPanel.activeSelf);
    }
}
