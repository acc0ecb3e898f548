/*
 * Drives the single policeman through patrol, pursuit and stun states with a NavMeshAgent.
 * Coroutines chain into one another: WaitOnPoint starts WalkToNextPoint, which walks the waypoint
 * list back and forth and waits again at either end. Update starts Pursuit when the player is seen
 * in a dangerous zone. Collisions, traps and blaster hits halt movement for a time through the
 * Dizzy, Paralyzed and Freeze coroutines. currentState is shared by all of them and gates which
 * transitions may start, and the stored coroutine handles let one state stop another's coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


public class CopController : MonoBehaviour {

    /// <summary>
    /// Static instance set in Awake; a later copy destroys its own GameObject, so the first one to
    /// wake up is kept.
    /// </summary>
    public static CopController copController;
    [SerializeField]
    public float copAgentSpeed = 1f;
    [SerializeField]
    public float copAgentRunSpeed = 2f;
    [SerializeField]
    public float fieldOfView = 160f;
    [SerializeField]
    [Header("Add copWayPointsObject")]
    public List<Transform> copWayPoints = new List<Transform>();
    [SerializeField]
    public float _dizzyTime = 15f;

    [SerializeField]
    public Texture IceTexture, MainTexture;

    public Transform copTransform;
    public NavMeshAgent copAgent;
    public Animator copAnimator;
    public EnemyState currentState;
    public CopWalkDirection walkDirection;
    public int currentPointIndex;

    /// <summary>
    /// Handles are kept so a state change can stop specific coroutines without StopAllCoroutines,
    /// which would also end the freeze.
    /// </summary>
    private Coroutine walkToNextPoint, waitOnPoint, pursuit, _onDizzy;
    private CopRaycaster copRaycaster;
    /// <summary>
    /// Set by BlasterShooted and cleared by Freeze; while true, Update skips sight checks and
    /// field-of-view changes.
    /// </summary>
    bool isFreezed;
    /// <summary>
    /// State captured at a blaster hit, used by Freeze to choose between run and walk speed.
    /// </summary>
    EnemyState previousState;
    Coroutine freezeCoroutine;

    private void Awake()
    {
        if (copController != null)
            Destroy(this.gameObject);
        else
        { 
            copController = this;
            copTransform = this.transform;
        }
    }
    private void Start()
    {
        copAgent = GetComponent<NavMeshAgent>();
        copAgent.speed = copAgentSpeed;
        copAnimator = GetComponent<Animator>();
        // The inspector list is replaced by the shared CopNavPoints list; at least two points are
        // needed, or the first step moves the index past the end.
        copWayPoints = CopNavPoints.copNavPoints;
        walkDirection = CopWalkDirection.Forward;
        StopAllCoroutines();
        waitOnPoint = StartCoroutine(WaitOnPoint());
        // Needs PlayerController._playerTransform to be assigned before this Start runs; sight is
        // tested against objects tagged "Player".
        copRaycaster = new CopRaycaster(copTransform, PlayerController._playerTransform, fieldOfView, "Player");
    }

    /// <summary>
    /// Ping-pongs over the waypoints: at index 0 the direction flips to Forward, and at the last
    /// index it flips to Back. With 4 points, the index runs 0→1→2→3→2→1→0→1. At index 0 it also
    /// stops the coroutine held in walkToNextPoint.
    /// </summary>
    private int CalculateNextPoint()
    {
        if (currentPointIndex == 0)
        {
            if (walkToNextPoint != null)
                StopCoroutine(walkToNextPoint);
            walkDirection = CopWalkDirection.Forward;
        }
        else if (currentPointIndex == copWayPoints.Count - 1)
            walkDirection = CopWalkDirection.Back;

        // Both branches change the field and then assign it back, so the net change is exactly ±1.
        currentPointIndex = walkDirection == CopWalkDirection.Forward ? ++currentPointIndex : --currentPointIndex;
        return currentPointIndex;
    }

    /// <summary>
    /// Public reset to patrol: stops every coroutine on this component, including a running freeze
    /// or pursuit, then waits again.
    /// </summary>
    public void StartCorWaitOnPoint()
    {
        StopAllCoroutines();
        waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    private IEnumerator WaitOnPoint()
    {
        currentState = EnemyState.Waiting;
        copAgent.speed = 0;
        // Stands still for a random 3 to 10 seconds before walking on.
        yield return new WaitForSeconds(Random.Range(3f, 10f));
        walkToNextPoint = StartCoroutine(WalkToNextPoint());
    }

    private IEnumerator WalkToNextPoint()
    {
        // A running pursuit wins over patrol, so a patrol step that starts during a chase does
        // nothing.
        if (currentState == EnemyState.Pursuit) yield break;
        currentState = EnemyState.MoveToWayPoint;
        copAgent.SetDestination(copWayPoints[CalculateNextPoint()].position);
        // Coming from a wait at speed 0, the agent moves at 0.35 for the first second, then at
        // copAgentSpeed.
        if (copAgent.speed < 0.35f)
            copAgent.speed = 0.35f;
        yield return new WaitForSeconds(1f);
        copAgent.speed = copAgentSpeed;
        // Polls every frame until the cop is within 0.5 units of the destination.
        while (Vector3.Distance(copTransform.position, copAgent.destination) > 0.5f)
        { yield return null; }
        // A wait happens only at the two ends of the route; interior points chain straight into
        // the next step.
        if(currentPointIndex == 0 || currentPointIndex == copWayPoints.Count - 1)
        {
            waitOnPoint = StartCoroutine(WaitOnPoint());
        }
        else
        {
            walkToNextPoint = StartCoroutine(WalkToNextPoint());
        }
    }

    /// <summary>
    /// Chases while the agent is still moving (speed above 0.02) or the player is within 5 units.
    /// Up close it targets the player directly; otherwise it heads for the last seen position, or
    /// the reachable end of a partial path. When the chase stops, it returns to waiting, and patrol
    /// continues from currentPointIndex.
    /// </summary>
    private IEnumerator Pursuit()
    {

        if (walkToNextPoint != null)
        {
            StopCoroutine(walkToNextPoint);
        }
        if (waitOnPoint != null)
        {
            StopCoroutine(waitOnPoint);
        }

        currentState = EnemyState.Pursuit;

        if (copAgent.speed < 0.35f)
            copAgent.speed = 0.35f;

        yield return new WaitForSeconds(.2f);

        copAgent.speed = copAgentRunSpeed;
        while (copAgent.velocity.magnitude > 0.02f || Vector3.Distance(copTransform.position, PlayerData._playerPosition) < 5f)
        {
            if (Vector3.Distance(copTransform.position, PlayerData._playerPosition) < 5f)
            {
                copRaycaster.lastSightPosition = PlayerData._playerPosition;
                copAgent.SetDestination(PlayerData._playerPosition);
            }

            NavMeshPath path = new NavMeshPath();
            copAgent.CalculatePath(copRaycaster.LastSightPosition(), path);

            // An invalid path leaves the previous destination unchanged.
            if (path.status == NavMeshPathStatus.PathComplete)
            {
                copAgent.SetDestination(copRaycaster.LastSightPosition());
            }
            else if (path.status == NavMeshPathStatus.PathPartial)
            {
                copAgent.SetDestination(path.corners[path.corners.Length - 1]);
            }
            yield return null;
        }
        waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// Started by hard collisions. A second hit while already Dizzy exits at once, so the stun
    /// timer is not restarted.
    /// </summary>
    private IEnumerator Dizzy()
    {
        if (currentState != EnemyState.Dizzy)
            UIElementsController.Instance.ShowPopup("Policeman will be paralyzed " + _dizzyTime.ToString() + " sec");
        else
            yield break;
        currentState = EnemyState.Dizzy;
        if (walkToNextPoint != null)
            StopCoroutine(walkToNextPoint);
        if (waitOnPoint != null)
            StopCoroutine(waitOnPoint);
        if (pursuit != null)
            StopCoroutine(pursuit);

        // The stops are repeated one frame later, so any of these coroutines started in between is
        // halted too.
        yield return null;

        if (walkToNextPoint != null)
            StopCoroutine(walkToNextPoint);
        if (waitOnPoint != null)
            StopCoroutine(waitOnPoint);
        if (pursuit != null)
            StopCoroutine(pursuit);

        copAgent.speed = 0;

        copAnimator.SetBool("Dizzy", true);
        yield return new WaitForSeconds(_dizzyTime);
        copAnimator.SetBool("Dizzy", false);
        currentState = EnemyState.None;
        // After the stun, the cop starts a pursuit toward the player's current position, not back
        // to patrol.
        StartPursuitAfterDizzy();
    }

    private void StartPursuitAfterDizzy()
    {
        copAgent.SetDestination(PlayerData._playerPosition);
        if (pursuit != null)
            StopCoroutine(pursuit);
        pursuit = StartCoroutine(Pursuit());
    }

    public void ParalyzedCorStart(string state)
    {
        StartCoroutine(Paralyzed(state));
    }

    /// <summary>
    /// Works like Dizzy but also stops a running Dizzy. Only "Shock" waits _dizzyTime with its
    /// animator flag; any other string ends after one frame and goes straight to pursuit.
    /// </summary>
    private IEnumerator Paralyzed(string state)
    {
        if (currentState != EnemyState.Dizzy)
            UIElementsController.Instance.ShowPopup("Policeman will be paralyzed " + _dizzyTime.ToString() + " sec");
        else
            yield break;
        currentState = EnemyState.Dizzy;
        if (walkToNextPoint != null)
            StopCoroutine(walkToNextPoint);
        if (waitOnPoint != null)
            StopCoroutine(waitOnPoint);
        if (pursuit != null)
            StopCoroutine(pursuit);
        if (_onDizzy != null)
            StopCoroutine(_onDizzy);

        yield return null;

        if (walkToNextPoint != null)
            StopCoroutine(walkToNextPoint);
        if (waitOnPoint != null)
            StopCoroutine(waitOnPoint);
        if (pursuit != null)
            StopCoroutine(pursuit);
        if (_onDizzy != null)
            StopCoroutine(_onDizzy);

        copAgent.speed = 0;

        if (state == "Shock")
        {
            copAnimator.SetBool(state, true);
            yield return new WaitForSeconds(_dizzyTime);
            copAnimator.SetBool(state, false);
        }

        currentState = EnemyState.None;
        StartPursuitAfterDizzy();
    }

    /// <summary>
    /// Ignored while Dizzy. Unlike the other stuns, this one returns to patrol afterwards rather
    /// than pursuing.
    /// </summary>
    public void ParallizedFromTrap(string state, float time)
    {
        if (currentState != EnemyState.Dizzy)
            StartCoroutine(Paralyzed(state, time));
    }

    /// <summary>
    /// "Shock" plays its animator flag, while "Freeze" disables the animator and swaps in the ice
    /// texture. Either one lasts time + 1 seconds, so time 4 gives 5 s.
    /// </summary>
    private IEnumerator Paralyzed(string state, float time)
    {
        if (currentState != EnemyState.Dizzy)
            Debug.Log("Policeman will be paralyzed " + time.ToString() + " sec");
        else
            yield break;
        currentState = EnemyState.Dizzy;
        if (walkToNextPoint != null)
            StopCoroutine(walkToNextPoint);
        if (waitOnPoint != null)
            StopCoroutine(waitOnPoint);
        if (pursuit != null)
            StopCoroutine(pursuit);
        if (_onDizzy != null)
            StopCoroutine(_onDizzy);

        yield return null;

        if (walkToNextPoint != null)
            StopCoroutine(walkToNextPoint);
        if (waitOnPoint != null)
            StopCoroutine(waitOnPoint);
        if (pursuit != null)
            StopCoroutine(pursuit);
        if (_onDizzy != null)
            StopCoroutine(_onDizzy);

        copAgent.speed = 0;

        if (state == "Shock")
        {
            copAnimator.SetBool(state, true);
            yield return new WaitForSeconds(time + 1);
            copAnimator.SetBool(state, false);
        }
        else if (state == "Freeze")
        {
            copAnimator.enabled = false;
            gameObject.GetComponentInChildren<Renderer>().material.mainTexture = IceTexture;
            yield return new WaitForSeconds(time + 1);
            gameObject.GetComponentInChildren<Renderer>().material.mainTexture = MainTexture;
            copAnimator.enabled = true;
        }
        currentState = EnemyState.None;
        StartCorWaitOnPoint();
    }

    private void Update()
    {
        // Feeds agent speed to the animator every frame, even while frozen.
        copAnimator.SetFloat("Speed", copAgent.velocity.magnitude);
        if (!isFreezed)
        {
            if (Vector3.Distance(copTransform.position, PlayerData._playerPosition) <= 50)
            {
                // A player never seen leaves the cached position at zero, so nothing happens until
                // a first sighting.
                if (copRaycaster.LastSightPosition() != new Vector3())
                {
                    Vector3 pos = copRaycaster.LastSightPosition();
                    if (Vector3.Distance(copTransform.position, PlayerData._playerPosition) > 3 && currentState == EnemyState.Pursuit)
                        copAgent.SetDestination(pos);
                    // A new pursuit needs all of these: no pursuit or stun in progress, the player
                    // in a dangerous zone, and the cached sight within 1 unit of the player. That
                    // holds only when the last raycast actually saw the player where they stand.
                    if (currentState != EnemyState.Pursuit && currentState != EnemyState.Dizzy)
                        if (PlayerController.dangerousZone)
                            if (Vector3.Distance(PlayerController._playerTransform.position, copRaycaster.LastSightPosition()) < 1f && !PlayerController._playerController.chapterComplete)
                                pursuit = StartCoroutine(Pursuit());
                }
            }
            // Within 5 units the cop notices the player at any angle. Farther away, the configured
            // cone applies again.
            if (Vector3.Distance(copTransform.position, PlayerData._playerPosition) < 5)
            {
                copRaycaster.fieldOfView = 360;
            }
            else
            {
                copRaycaster.fieldOfView = fieldOfView;
            }
        }
    }

    /// <summary>
    /// The patrol and pursuit coroutines keep running. A repeated shot restarts Freeze, so the full
    /// _dizzyTime counts from the latest hit.
    /// </summary>
    public void BlasterShooted()
    {
        previousState = currentState;
        copAgent.speed = 0f;
        isFreezed = true;
        copAnimator.enabled = false;
        gameObject.GetComponentInChildren<Renderer>().material.mainTexture = IceTexture;
        if (freezeCoroutine == null)
        {
            freezeCoroutine = StartCoroutine(Freeze());
        }
        else
        {
            StopCoroutine(freezeCoroutine);
            freezeCoroutine = StartCoroutine(Freeze());
        }
    }

    private IEnumerator Freeze()
    {
        UIElementsController.Instance.ShowPopup("Policeman will be paralyzed " + _dizzyTime.ToString() + " sec");
        float freezeStartTime = Time.time;
        while (Time.time - freezeStartTime < _dizzyTime)
        {
            // Speed is forced to 0 every frame because WalkToNextPoint or Pursuit may still raise
            // it.
            copAgent.speed = 0;
            yield return null;
        }
        gameObject.GetComponentInChildren<Renderer>().material.mainTexture = MainTexture;
        isFreezed = false;
        copAgent.speed = previousState == EnemyState.Pursuit ? copAgentRunSpeed : copAgentSpeed;
        copAnimator.enabled = true;
        // Freeze always ends in a pursuit, whatever state the cop was in before.
        StartPursuitAfterDizzy();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only objects with a Rigidbody moving faster than 1 unit/s stun the cop, and batteries
        // count only when the cop isn't already Dizzy.
        if (collision.gameObject.CompareTag("MapObj") || collision.gameObject.CompareTag("InvObj") || collision.gameObject.CompareTag("Apple") || (collision.gameObject.CompareTag("Battery") && currentState != EnemyState.Dizzy))
        {
            if (collision.gameObject.GetComponent<Rigidbody>())
            {
                if (collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude > 1f)
                {
                    _onDizzy = StartCoroutine(Dizzy());
                    // Dizzy has already set this state before its first yield, so this assignment
                    // repeats it.
                    currentState = EnemyState.Dizzy;
                }
            }
        }
    }

    /// <summary>
    /// Ends every running state and leaves the cop idle. Nothing restarts until StartCorWaitOnPoint
    /// or a stun path runs.
    /// </summary>
    public void StopAllCor()
    {
        StopAllCoroutines();
        currentState = EnemyState.None;
    }
    void OnDestroy()
    {
        StopAllCor();
    }
}
