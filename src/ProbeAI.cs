/*
 * Drives a patrolling probe: a NavMeshAgent wanders between randomly chosen waypoints while
 * CanSeePlayer tests range, a 160-degree view cone and line of sight from the body. Update and the
 * FollowPath coroutine share the time countdown and the timing flag. Update lowers time only while
 * the player stays seen, and FollowPath sets it back to 3 on every unseen frame, so the player
 * must stay in view for about 3 seconds before timing turns true. Until then the probe stops and
 * turns its body toward the player. After that, RedSignal turns the light red, plays the alarm and
 * sends enemies to the player's position.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ProbeAI : MonoBehaviour
{
    private NavMeshAgent agent;
    public GameObject player;

    [HideInInspector]
    public Vector3 diraction;
    private Vector3 heading;

    private float animFloatH;
    private float animFloatV;

    public float speed;

    [Header("TARGET POINTS")]
        public List<Transform> movePoints;
        public Transform lastPlayerPos;

    [Header("PODE STATES")]
        public float waitTime;
        public float curWaitTime;

        public float agroDistance;
        public float curDistance;

        private LayerMask enemyAiMask;

        public bool agro;
        public bool waitAfterAgro;
        public bool stop;

        public int curPoint;
        private int curRandomPoint;

        private Animator anim;

        public Light spotLight;
        private float viewAngle;

        private int curPlayerPos;
        private Quaternion lookRotation;

        public Light podeLight;
        private Color defaultColor;
    
    public float distanceToMovePoint;

    private bool timing;

    private void Awake()
    {
        viewAngle = 160f;
        anim = GetComponent<Animator>();
        enemyAiMask = LayerMask.GetMask("Default");

        agent = GetComponent<NavMeshAgent>();
        // With autoBraking off the agent keeps full speed right up to each waypoint, so it is
        // still moving when the 2-unit arrival check in FollowPath picks the next point.
        agent.autoBraking = false;
        curWaitTime = waitTime;
        // movePoints must hold at least one point, because FollowPath indexes it at once.
        curPoint = Random.Range(0, movePoints.Count);
        // Stored so SwitchToDefault and FollowPath can restore the light after it is turned red
        // for the alarm.
        defaultColor = podeLight.color;
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(FollowPath(movePoints));


    }


    private IEnumerator WaitingCurotine()
    {
        yield return new WaitForSeconds(waitTime);
        waitAfterAgro = false;
    }


    

    /// <summary>
    /// Runs once per frame for as long as the coroutine lives. Each pass re-targets the agent,
    /// branches on CanSeePlayer, then handles arriving at a waypoint or being close to the player.
    /// A pass ends with yield return null, and the seen-but-not-yet-timed branch yields one extra
    /// frame.
    /// </summary>
    private IEnumerator FollowPath(List<Transform> waypoints)
    {
        Vector3 targetWaypoint = waypoints[curPoint].transform.position;

        while (true)
        {
            agent.SetDestination(targetWaypoint);
            // Copied only so OnDrawGizmos can draw the current route.
            path = agent.path.corners;
            if (CanSeePlayer() == false)
            {
                targetWaypoint = waypoints[curPoint].transform.position;
                agro = false;
                agent.speed = speed;
                podeLight.color = defaultColor;
                // Resetting time here restarts the 3-second sighting countdown that Update runs,
                // so separate brief glimpses never add up to an alarm.
                time = 3f;
                agent.angularSpeed = 160;
            SwitchToDefault();
        }

            else
            {
                RotateToTarget(player.transform);
                agro = true;
                agent.speed = 0;
                if (timing == false)
                {
                    RotateToTarget(player.transform);
                    if (CanSeePlayer() == false)
                    {
                        SwitchToDefault();
                    }
                    yield return null;
                }
                else
                {
                    // Started on every frame that the player stays seen after the countdown, so the
                    // noise call follows him; the alarm sound and vibration start on the first only.
                    StartCoroutine(RedSignal());
                }
            }

            // A waypoint counts as reached at any distance under 2 units, and only while the probe
            // is not agro.
            if ((Vector3.Distance(transform.position, movePoints[curPoint].transform.position) < 2) && agro == false)
            {
                // The int range covers 0 to Count-2. Example with 4 points: the pick is 0, 1 or 2,
                // and if curPoint is 2 and the pick is 2, curPoint becomes 3. The probe therefore
                // never keeps the same point unless it has only one, and the index stays below Count.
                curRandomPoint = Random.Range(0, movePoints.Count - 1);
                if (curPoint == curRandomPoint)
                {
                    curPoint = (curPoint + 1) % movePoints.Count;
                }
                else{
                    curPoint = curRandomPoint;
                }
            }
            else if ((Vector3.Distance(transform.position, player.transform.position) < 2) && agro == true)
            {
                // The 2-unit upward offset tilts the facing toward the player's upper body rather
                // than the feet.
                heading = player.gameObject.transform.position - transform.position + new Vector3(0,2,0);
                diraction = heading / heading.magnitude;
                lookRotation = Quaternion.LookRotation(diraction);
                transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, 12 * Time.deltaTime);
                agent.isStopped = true;
                // Keeps the agent stopped, and this loop suspended, until the player is at least 2
                // units away.
                yield return new WaitWhile(() => Vector3.Distance(transform.position, player.transform.position) < 2);
                agent.isStopped = false;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Sighting countdown in seconds. Update lowers it while the player is seen, and FollowPath
    /// sets it back to 3 whenever the player is not.
    /// </summary>
    private float time = 3f;

    /// <summary>
    /// True only when all three tests pass: the body-to-player distance is below agroDistance, the
    /// angle from the body's forward is under half of viewAngle (80 degrees), and no enemyAiMask
    /// collider lies on a line from 2 units above the body to the player.
    /// </summary>
    private bool CanSeePlayer()
    {
        if (Vector3.Distance(body.transform.position, player.transform.position) < agroDistance)
        {
            Vector3 targetDir = (player.transform.position - body.transform.position).normalized;
            if (Vector3.Angle(body.transform.forward, targetDir) < viewAngle / 2)
            {
                // See player with head
                if (!Physics.Linecast(body.transform.position + new Vector3(0, 2, 0), player.transform.position, enemyAiMask))
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void Update()
    {
        distanceToMovePoint = Vector3.Distance(transform.position, movePoints[curPoint].transform.position);
        if (CanSeePlayer() == true)
        {
            if (time > 0)
            {
                time -= Time.deltaTime;
            }
            else
            {
                // timing stays true until the player leaves sight, when the else branch clears it.
                timing = true;
            }
            Debug.DrawLine(transform.position, player.transform.position, Color.red);
        }
        
        else
        {
            timing = false;
            agro = false;
        }
    }

    /// <summary>
    /// Called on every unseen frame. SetDefaultRotation eases only 3 × deltaTime of the way per
    /// call, so the body swings back to forward over several frames.
    /// </summary>
    private void SwitchToDefault()
    {
        podeLight.color = defaultColor;
        audioSource.loop = false;
        audioSource.Stop();
        agent.speed = speed;
        SetDefaultRotation();
    }

    public AudioClip clipRed;
    public AudioSource audioSource;
    private IEnumerator RedSignal()
    {
        bool alarmOn = podeLight.color.Equals(Color.red);
        podeLight.color = Color.red;
        if(clipRed && Settings.Sounds && !alarmOn)
        {
            audioSource.clip = clipRed;
            audioSource.loop = true;
            audioSource.Play();
        }
            

        if (Settings.Vibration && !alarmOn) Handheld.Vibrate();

        // Sets the player's noise level to 3 and passes that level, with the player's position, to
        // EnemyController, which pulls enemies to that spot.
        PlayerController._playerController.NoiseLevel = 3;
        EnemyController._enemyController.StartWalkToNoise(PlayerController._playerTransform.position, PlayerController._playerController.NoiseLevel);
        yield return null;
    }

    public float lookSmoother = 3.0f;

    public GameObject body;
    private void RotateToTarget(Transform target)
    {
        // Lerp by 3 × deltaTime covers only a fraction of the turn each frame, so repeated calls
        // give a smooth turn instead of a snap.
        var rotation = Quaternion.LookRotation(target.position - body.transform.position);
        body.transform.rotation = Quaternion.Lerp(body.transform.rotation, rotation, 3f * Time.deltaTime);
    }

    private void SetDefaultRotation()
    {
        body.transform.localRotation = Quaternion.Lerp(
            body.transform.localRotation,
            Quaternion.LookRotation(Vector3.forward),
            3f * Time.deltaTime);
    }

    public Vector3[] path = new Vector3[0];

    /// <summary>
    /// Editor drawing of the latest path corners, as spheres joined by yellow lines. Paths with
    /// fewer than two corners are skipped.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (path != null && path.Length > 1)
        {
            for (int i = 0; i < path.Length; i++)
            {
                Gizmos.DrawSphere(path[i], 0.2f);
                if (i > 0)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(path[i - 1], path[i]);
                }
            }
        }
    }
}
