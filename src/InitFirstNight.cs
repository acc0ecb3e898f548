/*
 * Prepares the first level for its night phase. Start caches the gate halves, both gate locks, the
 * start point, the gate key and the electronic lock, and records the start transforms of the gates
 * and player. InitFirstNIghtObjects later closes and bolts the gates and swaps the first lock for
 * the second. It also enables the electronic lock, unlocks closedDoors, shows the key only if the
 * inventory lacks it and teleports player and enemy. Both methods return at once in Level_2, and
 * InitFirstNIghtObjects relies on the fields Start fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InitFirstNight : MonoBehaviour
{
    public Transform gateRight;
    public Transform gateLeft;
    public Transform startPoint;
    public GameObject firstGateLock;
    public GameObject secondGateLock;

    public Vector3 gateRightStartPosition;
    public Vector3 gateLeftStartPosition;
    public Vector3 playerStartPosition;

    public Quaternion gateRightStartRotation;
    public Quaternion gateLeftStartRotation;
    public Quaternion playerStartRotation;

    public Doors mainDoor;
    public Doors[] closedDoors;
    public GameObject gateKey;

    public GameObject ElectronicLock;
    public Doors ElectronicDoors;

    void Start()
    {
        // In Level_2 nothing is cached, which is why InitFirstNIghtObjects also returns early
        // there.
        if (SceneController.ActiveSceneName() == "Level_2") return;

        gateRight = FindObjectOfType<GateQuest>().transform.Find("Right");
        gateLeft = FindObjectOfType<GateQuest>().transform.Find("Left");
        startPoint = GameObject.Find("StartPoint").transform;
        // Both locks are children of the right gate half; the second lock stays hidden until
        // InitFirstNIghtObjects shows it.
        firstGateLock = gateRight.Find("FirstGateLock").gameObject;
        secondGateLock = gateRight.Find("SecondGateLock").gameObject;
        secondGateLock.SetActive(false);

        playerStartPosition = PlayerController._playerTransform.position;
        gateRightStartPosition = gateRight.position;
        gateLeftStartPosition = gateLeft.position;

        gateRightStartRotation = gateRight.rotation;
        gateLeftStartRotation = gateLeft.rotation;
        playerStartRotation = PlayerController._playerTransform.rotation;

        gateKey = GameObject.Find("GateKey");

        // When the saved chapter is 1, the key is hidden from the start.
        if (PlayerPrefs.GetInt("currentChapter") == 1)
            gateKey.SetActive(false);

        ElectronicLock = GameObject.Find("Electronic Lock");
        ElectronicDoors = ElectronicLock.GetComponentInParent<Doors>();
       
        // The electronic door stays unbolted and its lock hidden until InitFirstNIghtObjects bolts
        // and shows them.
        ElectronicDoors.boltLocked = false;
        ElectronicLock.SetActive(false);
    }

    public void InitFirstNIghtObjects()
    {
        if (SceneController.ActiveSceneName() == "Level_2") return;

        gateLeft.GetComponent<Doors>().CloseDoor(false);

        firstGateLock.SetActive(false);
        // Both gate halves are bolted and the second lock is locked, replacing the first lock that
        // is hidden just above.
        gateRight.GetComponent<Doors>().boltLocked = true;
        gateLeft.GetComponent<Doors>().boltLocked = true;

        secondGateLock.SetActive(true);
        secondGateLock.GetComponent<BoltController>().boltLocked = true;


        ElectronicLock.SetActive(true);
        ElectronicDoors.boltLocked = true;
        ElectronicDoors.AddNavMeshObstacle();

        // Clears the flag that MyHomeDoorController sets at chapter end, so the next chapter can
        // complete again.
        PlayerController._playerController.chapterComplete = false;
        StartCoroutine(MovePlayerAndEnemy());

        foreach (Doors item in closedDoors)
        {
            item.locked = false;
        }

        if (gateKey)
        {
            // Searches only filled slots for an item named GateKey; the world key is shown only
            // when the player does not already carry one.
            var keyInInventory = Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Exists(p => p._uiSlotItem._name == "GateKey");
            if (keyInInventory)
            {
                gateKey.SetActive(false);
            }
            else {
                gateKey.SetActive(true);
            }


        }

    }



    private IEnumerator MovePlayerAndEnemy()
    {
        // Stops every coroutine on the enemy, such as a RunToPoint still running, so none of them
        // moves it after the teleport.
        EnemyController._enemyController.StopAllCoroutines();

        // The Animator, NavMeshAgent and player controller are off while positions are set, and
        // come back on over the next frames.
        EnemyController._enemyController._animator.enabled = false;
        EnemyController._enemyController._agent.enabled = false;
        PlayerController._firstPersonController.enabled = false;
        yield return null;

        EnemyController._enemyController._transform.position = EnemyPoints.PointsList[0].position;
        // Coming from Level_2 the player keeps their position, but the camera is still turned to
        // the start point's rotation.
        if (SceneController.preSceneName != "Level_2")
        {
            PlayerController._playerTransform.position = startPoint.position;
            PlayerController._playerTransform.rotation = startPoint.rotation;
        }
       PlayerController._firstPersonController.m_Camera.transform.rotation = startPoint.rotation;
        // Mouse look is re-initialised from the moved body and camera transforms, so looking
        // resumes from the new rotations.
        PlayerController._firstPersonController.m_MouseLook.Init(PlayerController._firstPersonController.transform, PlayerController._firstPersonController.m_Camera.transform);

        yield return null;
        EnemyController._enemyController._animator.enabled = true;
        EnemyController._enemyController._agent.enabled = true;
        // One more frame passes after the agent is re-enabled before the enemy starts waiting on
        // its point and the player regains control.
        yield return null;
        EnemyController._enemyController.StartWaitOnPoint();
        PlayerController._firstPersonController.enabled = true;
    }

    // Update is called once per frame
    void Update()
    {

    }


}
