/*
 * Turns a hinged door or gate about its Y axis over several frames, for either the player or an
 * enemy. OpenDoor applies the key, bolt and enemy rules and then starts OpenDoorCor. CloseDoor
 * starts CloseDoorCor. Neither starts while onProcess is set, and each coroutine clears onProcess
 * and flips opened when its swing ends. startAngle is re-read after every swing, so each open or
 * close moves openAngle degrees from wherever the last swing stopped. Colliders tagged DoorChecker
 * open the door as an enemy when they enter its trigger and close it when they leave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Doors : MonoBehaviour
{
    /// <summary>
    /// Object the player must hold, as PlayerController._objInHands, to open a locked door; holding
    /// it clears locked, which is never set again here.
    /// </summary>
    public GameObject key;
    public bool opened;
    /// <summary>
    /// True while a swing coroutine runs; OpenDoor and CloseDoor return early while it is set, so
    /// two swings never overlap.
    /// </summary>
    public bool onProcess;
    public bool locked;
    /// <summary>
    /// While set, the player can open only when PlayerRaycaster._findedItem is tagged Bolt, and
    /// enemies can open gates but not doors. ElectronicLockHelper clears it.
    /// </summary>
    public bool boltLocked;
    /// <summary>
    /// Yaw in degrees that the snap at the end of each swing adds openAngle to or subtracts it
    /// from; read in Start and again after every swing.
    /// </summary>
    public float startAngle;
    public bool isDoor;
    public bool isGate;
    /// <summary>
    /// Carving obstacle on the child named default, added for bolt-locked doors;
    /// ElectronicLockHelper disables it when the lock opens.
    /// </summary>
    public NavMeshObstacle Obstacle;

    /// <summary>
    /// Sets both the swing direction and its size in degrees; a negative value swings the other
    /// way. It is also the speed, since each frame steps by openAngle times deltaTime.
    /// </summary>
    public int openAngle = 90;

    /// <summary>
    /// Rotation taken at the start of each swing; Quaternion.Angle against it gives the unsigned
    /// number of degrees turned so far.
    /// </summary>
    private Quaternion startDoorPos;
    private Transform _transform;
    public delegate void DoorEvent();
    public event DoorEvent OpenDoorEvent;
    public event DoorEvent CloseDoorEvent;
    public event DoorEvent OnDoorClick;
    
    // Start is called before the first frame update
    void Start()
    {
        _transform = transform;
        startAngle = _transform.eulerAngles.y;
        startDoorPos = _transform.rotation;
        // Only doors get an obstacle; a bolt-locked gate stays open to navmesh paths, since
        // enemies are allowed to pass it.
        if (boltLocked && isDoor)
        {
            AddNavMeshObstacle();
        }
    }

    public void AddNavMeshObstacle()
    {
        //Find default obstacle if we already added it
        if (transform.Find("default").gameObject.GetComponent<NavMeshObstacle>()) return;
        //Add obstacle if we need
        Obstacle = transform.Find("default").gameObject.AddComponent<NavMeshObstacle>();
        // Carving cuts the obstacle out of the navmesh, so agents plan paths around the shut door
        // instead of only steering away from it.
        Obstacle.carving = true;
    }
    
    /// <param name="enemy">Person who opened doors. Enemy or player.</param>
    public virtual void OpenDoor(bool enemy)
    {
        // Raised before any lock check, so listeners hear refused attempts too.
        OnDoorClick?.Invoke();
        if (!enemy)
        {
            if (locked) //Locked
            {
                // Holding the key unlocks the door and carries on to the bolt check; holding
                // anything else shows the Locked popup and stops.
                if (PlayerController._objInHands != key)
                {
                    UIElementsController.Instance.ShowPopup("Locked");
                    AudioController.Instance.PlaySound(Clips.LockedDoor);
                    Debug.Log("Closed");
                    return;
                }
                else
                {
                    locked = false;
                }
            } 
        }
        if (boltLocked && !enemy) //Not enemy, bolt placed, opens by player
        {
            if (!PlayerRaycaster._findedItem.CompareTag("Bolt")) //raycaster finds object
            {
                AudioController.Instance.PlaySound(Clips.LockedDoor);
                UIElementsController.Instance.ShowPopup("Locked");

                Debug.Log("Closed");
                return;
            }
        }
        else if(boltLocked & enemy) // when opens by enemy
        {
            // enemy is already true here, so this leaves only gates openable by enemies while
            // bolted.
            if (enemy && !isGate) //gate can be opened by enemy with bolt, doors can't
            {
                return;
            }
        }

        // Calls made mid-swing or when the door is already open are ignored.
        if (onProcess || opened) return;
        onProcess = true;
        OpenDoorEvent?.Invoke();
        if(closeDoorCor!=null)StopCoroutine(closeDoorCor);
        // The player hears the opening clip; enemy openings pass Clips.None.
        if (!enemy)
        {
            openDoorCor = StartCoroutine(OpenDoorCor(Clips.DoorOpen));
        }
        else
        {
            openDoorCor = StartCoroutine(OpenDoorCor(Clips.None));
        }

    }

    public virtual void CloseDoor(bool enemy)
    {
        if (onProcess || !opened) return;
        onProcess = true;
        CloseDoorEvent?.Invoke();
        if(openDoorCor!=null)StopCoroutine(openDoorCor);
        if (!enemy)
        {
            closeDoorCor = StartCoroutine(CloseDoorCor(Clips.DoorClose));
        }
        else
        {
            closeDoorCor = StartCoroutine(CloseDoorCor(Clips.None));
        }
    }

    Coroutine openDoorCor;

    Coroutine closeDoorCor;
    
    public IEnumerator OpenDoorCor(Clips clip)
    {
        AudioController.Instance.PlaySound(clip);
        startDoorPos = _transform.rotation;
        // Quaternion.Angle is never negative, so this branch negates it to count toward the
        // negative target.
        if (openAngle < 0)
        {
            float angle = 0;
            while ((angle) > openAngle)
            {
                if (angle > openAngle + 2 * openAngle * Time.deltaTime)
                {
                    _transform.eulerAngles += new Vector3(0, openAngle* Time.deltaTime, 0);
                }
                else
                {
                    _transform.eulerAngles += new Vector3(0, openAngle* Time.deltaTime/2, 0);
                }
                if (Quaternion.Angle(_transform.rotation, startDoorPos)>=Mathf.Abs(openAngle))
                {
                    break;
                }
                yield return null;
                angle = -Quaternion.Angle(_transform.rotation, startDoorPos);
            }

            _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, startAngle + openAngle,
                _transform.eulerAngles.z);
        }
        else
        {
            float angle = 0;
            while ((angle) < openAngle)
            {
                // Eases in near the end: with openAngle 90 and deltaTime 0.02 the door turns 1.8°
                // a frame until it passes 86.4°, then 0.9° a frame.
                if (angle < openAngle - 2 * openAngle * Time.deltaTime)
                {
                    _transform.eulerAngles += new Vector3(0, openAngle * Time.deltaTime, 0);
                }
                else
                {
                    _transform.eulerAngles += new Vector3(0, openAngle * Time.deltaTime/2, 0);
                }
                // Breaks out as soon as the full angle is reached, without waiting another frame.
                if (Quaternion.Angle(_transform.rotation, startDoorPos)>=openAngle)
                {
                    break;
                }
                yield return null;
                angle = Quaternion.Angle(_transform.rotation, startDoorPos);
            }

            // Snaps the yaw to startAngle + openAngle to remove the last frame's overshoot; for
            // example, startAngle 0 with openAngle 90 ends at exactly 90.
            _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, startAngle + openAngle,
                _transform.eulerAngles.z);
        }

        // CloseDoorCor snaps to this value minus openAngle, which brings the door back to its
        // starting yaw.
        startAngle = _transform.eulerAngles.y;
        opened = true;
        onProcess = false;
    }

    public IEnumerator CloseDoorCor(Clips clip)
    {
        // Mirrors OpenDoorCor with every step subtracted; the clip plays only once the door has
        // shut.
        startDoorPos = _transform.rotation;
        if (openAngle >= 0)
        {
            float angle = 0;
            while ((angle) < openAngle)
            {
                if (angle < openAngle - 2 * openAngle * Time.deltaTime)
                {
                    _transform.eulerAngles -= new Vector3(0, openAngle * Time.deltaTime, 0);
                }
                else
                {
                    _transform.eulerAngles -= new Vector3(0, openAngle * Time.deltaTime/2, 0);
                }
                if (Quaternion.Angle(_transform.rotation, startDoorPos)>=openAngle)
                {
                    break;
                }
                yield return null;
                angle = Quaternion.Angle(_transform.rotation, startDoorPos);
            }

            _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, startAngle - openAngle,
                _transform.eulerAngles.z);
        }
        else
        {
            float angle = 0;
            while ((angle) > openAngle)
            {
                if (angle > openAngle + 2 * openAngle * Time.deltaTime)
                {
                    _transform.eulerAngles -= new Vector3(0, openAngle* Time.deltaTime, 0);
                }
                else
                {
                    _transform.eulerAngles -= new Vector3(0, openAngle* Time.deltaTime/2, 0);
                }
                if (Quaternion.Angle(_transform.rotation, startDoorPos)>Mathf.Abs(openAngle))
                {
                    break;
                }
                yield return null;
                angle = -Quaternion.Angle(_transform.rotation, startDoorPos);
            }

            _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, startAngle- openAngle,
                _transform.eulerAngles.z);
        }
        
        startAngle = _transform.eulerAngles.y;
        opened = false;
        onProcess = false;
        AudioController.Instance.PlaySound(clip);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DoorChecker"))
        {
            // Opens as an enemy: no sound, and bolt-locked doors stay shut.
            OpenDoor(true);
            // Runs on every DoorChecker entry, whether or not the door actually opened.
            EnemyController._enemyController.BreakCorStart();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("DoorChecker"))
        {
            CloseDoor(true);
        }
    }
}
