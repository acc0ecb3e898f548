/*
 * Drives one NavMesh enemy through a coroutine state machine. It cycles between a random waypoint
 * from EnemyPoints and a 2–10 second wait, detours to noises passed to StartWalkToNoise, and
 * switches to pursuit when Update's vision check in DistToPursuit sees the player. Each behaviour
 * runs as a coroutine whose handle is stored so the next behaviour can stop it, and _state is the
 * shared flag that routines read before acting or after their waits. Coming within 7 units of the
 * cop cancels a chase or noise detour, while fast thrown objects and the paralysis calls stun it
 * for a while. The static pursuit events let OffMeshController open links only during a chase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyController : MonoBehaviour
{
    public Transform _transform;
    public Transform copTransform;
    public Transform charTransform;

    public NavMeshAgent _agent;
    public EnemyState _state;
    public Animator _animator;

    public float _velocity;
    public float _angularVelocity;

    public float fieldOfView = 160f;
    public float distToDetect = 20f;

    public float _walkSpeed = 1f;
    public float _runSpeed = 3f;

    public float _dizzyTime = 15f;

    public Texture freezeTexture;
    public Texture mainTexture;
    public SkinnedMeshRenderer skinnedMeshRenderer;

    /// <summary>
    /// Raised when OnPursuit begins, and once from Update when the state later leaves Pursuit;
    /// OffMeshController toggles its link's activated flag on them.
    /// </summary>
    public static event System.Action OnStartPursuit, OnFinishPursuit;

    /// <summary>
    /// Set in Awake; a second instance destroys its whole GameObject instead of replacing this one.
    /// </summary>
    public static EnemyController _enemyController;
    /// <summary>
    /// Set while a link crossing runs and cleared one second after landing, so Update does not
    /// start another crossing in the meantime.
    /// </summary>
    public bool MoveAcrossNavMeshesStarted; //! -MoveAcrossNavMeshLink-

    public LayerMask playerMask;

    /// <summary>
    /// Other routines stop whichever of these are non-null before taking over. RunToPoint, Break,
    /// Acceleration and the paralysis routines are not stored here, so they end only on their own
    /// state checks or through StopAllCoroutines.
    /// </summary>
    Coroutine _toPointCor, _waitOnPoint, _onPursuit, _walkToNoise, _onDizzy;

    /// <summary>
    /// Local offset of the model child, restored after each jump arc.
    /// </summary>
    Vector3 charTransformStartLocalPos;

    private void Awake()
    {
        if (_enemyController != null)
        {
            Destroy(gameObject);
            return;
        }
        _enemyController = this;
    }
    private void Start()
    {
        // Requires a child named neiborgh, because the next line reads its position; its local Y
        // is lifted during link jumps while the root follows a straight line.
        charTransform = transform.Find("neiborgh");
        charTransformStartLocalPos = charTransform.localPosition;

        // CopController.copController must already be assigned when this Start runs, or this line
        // throws.
        copTransform = CopController.copController.copTransform;
        skinnedMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

        _transform = transform;
        _agent = GetComponent<NavMeshAgent>();
        _state = EnemyState.None;
        // Starts the patrol cycle ToPoint → WaitOnPoint → ToPoint.
        _toPointCor = StartCoroutine(ToPoint());

        _animator = GetComponent<Animator>();

        // Keeps the inspector value so the 360-degree close-range view set in OnPursuit can be
        // undone.
        defaultFieldOfView = fieldOfView;
    }

    float defaultFieldOfView;
    void Update()
    {
        // Only the velocity component along the facing direction drives the animator, taken as an
        // absolute value.
        _velocity = Mathf.Abs(Vector3.Dot(_agent.velocity, _transform.forward));
        _animator.SetFloat("WalkSpeed", _velocity);

        // The crossing is animated by hand in MoveAcrossNavMeshLink; the flag keeps it from
        // starting again each frame while the agent is still on the link.
        if (_agent.isOnOffMeshLink && !MoveAcrossNavMeshesStarted)
        {
            _animator.SetBool("Jump", true);
            StartCoroutine(MoveAcrossNavMeshLink());
            MoveAcrossNavMeshesStarted = true;
        }

        // offMeshesEnabled is set by OnPursuit; on the first frame the state is anything but
        // Pursuit, it is cleared and OnFinishPursuit fires once.
        if (_state != EnemyState.Pursuit && offMeshesEnabled)
        {
            offMeshesEnabled = false;
            OnFinishPursuit?.Invoke();
        }

        // Vision is tested only while the player is within distToDetect; DistToPursuit also
        // refreshes the chase destination on every frame the player stays visible.
        if (Vector3.Distance(_transform.position, PlayerController._playerTransform.position) < distToDetect)
        {
            DistToPursuit();
        }

        // Within 7 units of the cop, a chase or noise detour is abandoned: the enemy stops in
        // place, those routines are stopped, and waiting begins, which later resumes patrol.
        if (Vector3.Distance(_transform.position, copTransform.position) < 7f)
        {
            if (_state == EnemyState.Pursuit || _state == EnemyState.MoveToNoise)
            {
                Debug.Log(Vector3.Distance(PlayerController._playerTransform.position, copTransform.position));
                fieldOfView = defaultFieldOfView;
                _state = EnemyState.None;
                _agent.SetDestination(_transform.position);
                if (_onPursuit != null)
                    StopCoroutine(_onPursuit);
                if (_walkToNoise != null)
                    StopCoroutine(_walkToNoise);
                _waitOnPoint = StartCoroutine(WaitOnPoint());
            }
        }
    }

    bool offMeshesEnabled;

    /// <summary>
    /// Движение соседа на navmeshes
    /// </summary>
    IEnumerator MoveAcrossNavMeshLink()
    {
        OffMeshLinkData data = _agent.currentOffMeshLinkData;
        // Turned off so the LookAt below controls facing during the jump; it is restored after
        // landing.
        _agent.updateRotation = false;
        Vector3 startPos = _agent.transform.position;
        // The end point is raised by baseOffset so the transform lands at the agent's usual
        // height.
        Vector3 endPos = data.endPos + Vector3.up * _agent.baseOffset;
        // Crossing time is distance over run speed, then capped. For example, 6 units at speed 3
        // gives 2 s, which is above 1.5 and becomes 1.2 s; 3 units gives 1 s and is kept.
        float duration = (endPos - startPos).magnitude / _runSpeed;

        Debug.LogWarning(duration);
        float t = 0f;
        if (duration > 1.5f)
        {
            duration = 1.2f;
        }
        // t grows by deltaTime/duration, so it reaches 1 after about duration seconds.
        float tStep = (1.0f / duration);

        // h runs from -1 to 1 over the same duration; on the first frame it rises above -1, the
        // Jump bool is cleared.
        float h = -1f;
        while (t < 1.0f)
        {
            if (h > -1f && _animator.GetBool("Jump"))
            {
                _animator.SetBool("Jump", false);
            }

            float hDes = (duration / Time.deltaTime);
            // Adds 2·deltaTime/duration each frame, so h covers its full range of 2 in one
            // duration.
            h += 2 / hDes;
            h = Mathf.Clamp(h, -1, 1);

            // Parabolic arc 1 − h²: zero at both ends, one unit of lift at the midpoint; for
            // example, h = 0.5 gives 0.75.
            float y = (-(h * h)) + 1;

            charTransform.localPosition = new Vector3(0, charTransformStartLocalPos.y + y, 0);

            _transform.position = Vector3.Lerp(startPos, endPos, t);
            _transform.LookAt(new Vector3(data.endPos.x, _transform.position.y, data.endPos.z));
            // Keeps the agent's destination on its own position so it does not steer while the
            // transform is moved by hand.
            _agent.destination = transform.position;
            t += tStep * Time.deltaTime;

            yield return null;
        }

        // Snaps exactly to the end, since the last loop frame lerped with t still below 1.
        transform.position = endPos;

        charTransform.localPosition = charTransformStartLocalPos;

        _agent.updateRotation = true;
        // Ends the link so normal navigation resumes, then heads for the player's stored position.
        _agent.CompleteOffMeshLink();

        _agent.SetDestination(PlayerData._playerPosition);

        yield return new WaitForSeconds(1f);
        MoveAcrossNavMeshesStarted = false;
    }

    /// <summary>
    /// Везде ходит, изучает каждую точку, переходит от одной к другой
    /// </summary>
    IEnumerator ToPoint()
    {
        // With no waypoints, the patrol ends here until another routine starts WaitOnPoint.
        if (EnemyPoints.PointsList.Count == 0)
            yield break;

        _state = EnemyState.MoveToWayPoint;

        // The int overload excludes the upper bound, so any index from 0 to Count-1 can be chosen,
        // including the point just visited.
        int random = UnityEngine.Random.Range(0, EnemyPoints.PointsList.Count);

        // Creeps at 0.04 for one second before walking. Without this wait, the arrival loop below
        // could read zero velocity before the agent starts moving and treat it as already arrived.
        _agent.speed = 0.04f;
        _agent.SetDestination(EnemyPoints.PointsList[random].position);
        Debug.Log("Move to " + EnemyPoints.PointsList[random].name);

        yield return new WaitForSeconds(1f);

        _agent.speed = _walkSpeed;

        //ждем прибытия в точку
        while (_agent.velocity.magnitude > 0.01f)
        {
            yield return null;
        }

        // Arrival is judged by the agent stopping, not by distance.
        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// Подойти к точке шума
    /// </summary>
    public void StartWalkToNoise(Vector3 noiseLocation, int noiseLevel)
    {
        // Noise never interrupts a chase; level 0 is ignored.
        if (_state == EnemyState.Pursuit)
            return;

        if (noiseLevel == 0)
            return;

        // Measured along the NavMesh path, so a noise behind a wall can count as far away.
        float dist = CalcPathLength(noiseLocation);

        // Louder noises carry farther: level 3 within 100, level 2 within 20, and level 1 within 5
        // path units. For example, level 2 at 25 units is ignored, and levels outside 1–3 do
        // nothing.
        if (noiseLevel == 3 && dist <= 100)
        {
            // During an existing detour, a new noise only redirects it.
            if (_state == EnemyState.MoveToNoise)
            {
                _agent.SetDestination(noiseLocation);
                return;
            }
            // A new detour needs an active quest numbered above 2, a state other than RunToPoint,
            // and OnYardDetection.onYard.
            if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber > 2)
            {
                if(_state != EnemyState.RunToPoint && OnYardDetection.onYard)
                    _walkToNoise = StartCoroutine(WalkToNoise(noiseLocation));
            }
        }
        else if (noiseLevel == 2 && dist <= 20)
        {
            if (_state == EnemyState.MoveToNoise)
            {
                _agent.SetDestination(noiseLocation);
                return;
            }
            if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber > 2)
            {
                if (_state != EnemyState.RunToPoint && OnYardDetection.onYard)
                    _walkToNoise = StartCoroutine(WalkToNoise(noiseLocation));
            }
        }
        else if (noiseLevel == 1 && dist <= 5)
        {
            if (_state == EnemyState.MoveToNoise)
            {
                _agent.SetDestination(noiseLocation);
                return;
            }
            if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber > 2)
            {
                if (_state != EnemyState.RunToPoint && OnYardDetection.onYard)
                    _walkToNoise = StartCoroutine(WalkToNoise(noiseLocation));
            }
        }
    }

    /// <summary>
    /// Быстрый переход от одного места в квест-поинте к другому
    /// </summary>
    public IEnumerator RunToPoint(Vector3 noiseLocation)
    {
        // Callers start this themselves and no handle is kept, so it rechecks _state after each
        // wait and exits quietly if another behaviour has taken over.
        if (_state == EnemyState.Pursuit || _state == EnemyState.Dizzy)
        {
            yield break;
        }

        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);

        _state = EnemyState.RunToPoint;

        _agent.speed = 0.04f;
        _agent.SetDestination(noiseLocation);
        Debug.Log("Run to noise");

        yield return new WaitForSeconds(1f);

        if (_state != EnemyState.RunToPoint)
            yield break;

        // Slightly above run speed, for example 3.1 with the default 3.
        _agent.speed = _runSpeed + 0.1f;

        while (_agent.velocity.magnitude > 0.01f)
        {
            yield return null;
        }

        if (_state != EnemyState.RunToPoint)
            yield break;

        _state = EnemyState.None;
        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// Переход к точке шума
    /// </summary>
    IEnumerator WalkToNoise(Vector3 noiseLocation)
    {
        if (_state == EnemyState.Pursuit || _state == EnemyState.Dizzy)
        {
            yield break;
        }

        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);

        _state = EnemyState.MoveToNoise;

        _agent.speed = 0.04f;
        _agent.SetDestination(noiseLocation);
        Debug.Log("Move to noise");

        yield return new WaitForSeconds(1f);

        // Unlike RunToPoint, there is no state recheck here; pursuit, the cop check and paralysis
        // stop this routine through _walkToNoise.
        _agent.speed = _runSpeed + 0.1f;

        while (_agent.velocity.magnitude > 0.01f)
        {
            yield return null;
        }

        _state = EnemyState.None;
        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// Ожидание соседа
    /// </summary>
    public void StartWaitOnPoint()
    {
        // StopAllCoroutines ends every coroutine on this component, tracked or not, before the
        // wait starts.
        this.StopAllCoroutines();
        _agent.speed = 0f;
        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// (Final game) Ожидание соседа в конце
    /// </summary>
    IEnumerator WaitOnPointFinal()
    {
        _state = EnemyState.Waiting;

        // A float wait from 10 to 20 seconds before the ordinary cycle resumes.
        float time = UnityEngine.Random.Range(10f, 20f);

        Debug.Log("Waiting " + time + " seconds");
        yield return new WaitForSeconds(time);

        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// (Final game) Ожидание соседа в конце
    /// </summary>
    public void StartWaitOnPointFinal()
    {
        this.StopAllCoroutines();
        _agent.speed = 0f;
        // The handle reuses _waitOnPoint, so pursuit and paralysis can still stop this long wait.
        _waitOnPoint = StartCoroutine(WaitOnFinal());
    }

    /// <summary>
    /// (Final game) Ожидание соседа в конце
    /// </summary>
    IEnumerator WaitOnFinal()
    {
        _state = EnemyState.Waiting;

        // 1000–2200 seconds, after which the ordinary wait and patrol cycle resumes.
        float time = UnityEngine.Random.Range(1000f, 2200f);

        Debug.Log("Waiting " + time + " seconds");
        yield return new WaitForSeconds(time);

        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// Ожидание соседа
    /// </summary>
    IEnumerator WaitOnPoint()
    {
        // Neither DistToPursuit nor noise handling excludes Waiting, so either can take over
        // during the pause.
        _state = EnemyState.Waiting;

        //ждем случайное время, чтобы пойти осмотреть окружение
        float time = UnityEngine.Random.Range(2f, 10f);

        Debug.Log("Waiting " + time + " seconds");
        yield return new WaitForSeconds(time);

        _toPointCor = StartCoroutine(ToPoint());
    }

    /// <summary>
    /// Преследование игрока
    /// </summary>
    IEnumerator OnPursuit()
    {
        // The chase destination itself comes from DistToPursuit, which keeps refreshing it while
        // the player is visible.
        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);

        // Paired with the check in Update that fires OnFinishPursuit once the state leaves
        // Pursuit.
        offMeshesEnabled = true;
        OnStartPursuit?.Invoke();

        _state = EnemyState.Pursuit;

        _agent.speed = _runSpeed;

        Debug.Log("Pursuit to point " + PlayerData._lastSightPosition);

        // Gives the agent time to gain velocity before the loop treats a stop as reaching the last
        // sighting.
        yield return new WaitForSeconds(0.2f);

        while (_agent.velocity.magnitude > 0.01)
        {
            // Within 5 units, the view widens to 360 degrees, so the half-angle test in
            // DistToPursuit passes for any angle below 180.
            if (Vector3.Distance(_transform.position, PlayerData._playerPosition) < 5f)
            {
                fieldOfView = 360f;
            }
            else
            {
                fieldOfView = defaultFieldOfView;
            }

            if (Vector3.Distance(_transform.position, copTransform.position) < 7f)
            {
                Debug.Log(Vector3.Distance(PlayerController._playerTransform.position, copTransform.position));
                fieldOfView = defaultFieldOfView;
                _state = EnemyState.None;
                _agent.SetDestination(_transform.position);
                _waitOnPoint = StartCoroutine(WaitOnPoint());
                yield break;
            }

            yield return null;
        }

        // The agent has stopped at the last known position: restore the view and fall back to
        // waiting.
        fieldOfView = defaultFieldOfView;

        _state = EnemyState.None;
        _waitOnPoint = StartCoroutine(WaitOnPoint());
    }

    /// <summary>
    /// Остановка и ожидание (dizzy state)
    /// </summary>
    IEnumerator Dizzy()
    {
        // A second hit while already dizzy is ignored; the popup appears only when a new stun
        // begins.
        if (_state != EnemyState.Dizzy)
        {
            UIElementsController.Instance.ShowPopup("Neighbor will be paralyzed " + _dizzyTime + " sec");
        }
        else
            yield break;

        // Captured after the Dizzy check, so it holds the behaviour from before the stun; only
        // Pursuit is resumed, and every other state returns to waiting.
        EnemyState previousState = this._state;
        _state = EnemyState.Dizzy;
        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);
        if (_onPursuit != null)
            StopCoroutine(_onPursuit);

        // One frame later, the tracked routines are stopped again, catching any handle reassigned
        // during that frame.
        yield return null;

        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);
        if (_onPursuit != null)
            StopCoroutine(_onPursuit);

        // Speed stays at 0 for the stun; OnPursuit, or WaitOnPoint followed by ToPoint, sets a new
        // speed afterwards.
        _agent.speed = 0f;
        _animator.SetBool("Dizzy", true);


        yield return new WaitForSeconds(_dizzyTime);

        _animator.SetBool("Dizzy", false);

        if (previousState != EnemyState.Pursuit)
        {
            _waitOnPoint = StartCoroutine(WaitOnPoint());
        }
        else
        {
            _onPursuit = StartCoroutine(OnPursuit());
        }
    }

    /// <summary>
    /// Only "Shock" and "Freeze" have effects in Paralized.
    /// </summary>
    public void StartParalyzedCor(string state)
    {
        StartCoroutine(Paralized(state));
    }

    IEnumerator Paralized(string state)
    {
        if (_state != EnemyState.Dizzy)
        {
            UIElementsController.Instance.ShowPopup("Neighbor will be paralyzed " + _dizzyTime + " sec");
        }
        else
            yield break;

        EnemyState previousState = this._state;
        _state = EnemyState.Dizzy;
        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);
        if (_onPursuit != null)
            StopCoroutine(_onPursuit);

        yield return null;

        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);
        if (_onPursuit != null)
            StopCoroutine(_onPursuit);

        _agent.speed = 0f;

        // Shock sets the animator bool, and Freeze halts the animator and swaps the texture. Any
        // other string skips the wait, so the enemy resumes one frame after stopping.
        if (state == "Shock")
        {
            _animator.SetBool(state, true);

            yield return new WaitForSeconds(_dizzyTime);

            _animator.SetBool(state, false);
        }
        else if (state == "Freeze")
        {
            _animator.enabled = false;
            skinnedMeshRenderer.material.mainTexture = freezeTexture;

            yield return new WaitForSeconds(_dizzyTime);

            skinnedMeshRenderer.material.mainTexture = mainTexture;
            _animator.enabled = true;
        }

        if (previousState != EnemyState.Pursuit)
        {
            _waitOnPoint = StartCoroutine(WaitOnPoint());
        }
        else
        {
            _onPursuit = StartCoroutine(OnPursuit());
        }

        Debug.Log("Paralyzed_Complete");
    }

    /// <summary>
    /// Trap variant: checks Dizzy before starting and uses its own duration instead of _dizzyTime.
    /// </summary>
    public void ParallizedFromTrap(string state, float time)
    {
        if (_state != EnemyState.Dizzy)
        {
            StartCoroutine(Paralized(state, time));
        }
    }

    IEnumerator Paralized(string state, float time)
    {
        if (_state != EnemyState.Dizzy)
        {
            Debug.Log("Neighbor will be paralyzed " + time + " sec");
        }
        else
            yield break;

        EnemyState previousState = this._state;
        _state = EnemyState.Dizzy;
        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);
        if (_onPursuit != null)
            StopCoroutine(_onPursuit);

        yield return null;

        if (_toPointCor != null)
            StopCoroutine(_toPointCor);
        if (_waitOnPoint != null)
            StopCoroutine(_waitOnPoint);
        if (_walkToNoise != null)
            StopCoroutine(_walkToNoise);
        if (_onPursuit != null)
            StopCoroutine(_onPursuit);

        _agent.speed = 0f;

        if (state == "Shock")
        {
            _animator.SetBool(state, true);

            // One second longer than requested; for example, time 4 holds for 5 s.
            yield return new WaitForSeconds(time + 1f);

            _animator.SetBool(state, false);
        }
        else if (state == "Freeze")
        {
            _animator.enabled = false;
            skinnedMeshRenderer.material.mainTexture = freezeTexture;

            yield return new WaitForSeconds(time + 1f);

            skinnedMeshRenderer.material.mainTexture = mainTexture;
            _animator.enabled = true;
        }

        if (previousState != EnemyState.Pursuit)
        {
            _waitOnPoint = StartCoroutine(WaitOnPoint());
        }
        else
        {
            _onPursuit = StartCoroutine(OnPursuit());
        }

        Debug.Log("Paralyzed_Complete");
    }

    /// <summary>
    /// Остановка при слете
    /// </summary>
    public void BreakCorStart()
    {
        StartCoroutine(Break());
    }

    IEnumerator Break()
    {
        float currentSpeed;
        // Picks the speed to restore afterwards: run speed for pursuit and both noise routines,
        // walk speed while patrolling, and otherwise the agent's current speed.
        if (_state == EnemyState.Pursuit || _state == EnemyState.MoveToNoise || _state == EnemyState.RunToPoint)
        {
            currentSpeed = _runSpeed;
        }
        else if (_state == EnemyState.MoveToWayPoint)
        {
            currentSpeed = _walkSpeed;
        }
        else
        {
            currentSpeed = _agent.speed;
        }

        // Loses 0.5 per frame and is pinned to 0.1 once at or below 0.5, which ends the loop: from
        // 3 it goes 2.5, 2.0, 1.5, 1.0, 0.5→0.1. A speed already at 0.1 or below goes straight to
        // the wait.
        while (_agent.speed > 0.1f)
        {
            _agent.speed -= 0.5f;
            if (_agent.speed <= 0.5f)
            {
                _agent.speed = 0.1f;
            }
            yield return null;
        }

        yield return new WaitForSeconds(1f);
        // A stun that began during the slowdown holds speed at 0 until it ends.
        while (_state == EnemyState.Dizzy)
        {
            _agent.speed = 0;
            yield return null;
        }

        StartCoroutine(Acceleration(currentSpeed));
    }

    /// <summary>
    /// Ускорение после остановки
    /// </summary>
    IEnumerator Acceleration(float speed)
    {
        // Gains 0.5 per frame and snaps to the target once within 0.5: toward 3 from 0.1 it goes
        // 0.6, 1.1, 1.6, 2.1, 2.6→3. A speed already at or above the target is left unchanged.
        while (_agent.speed < speed)
        {
            if (_state == EnemyState.Dizzy)
            {
                _agent.speed = 0;
                yield return null;
            }
            else
            {
                var spd = _agent.speed;
                spd += 0.5f;
                if (spd > speed - 0.5f)
                {
                    spd = speed;
                }
                _agent.speed = spd;
                yield return null;
            }
        }

    }

    public void DistToPursuit()
    {
        // Vision is off until a quest numbered above 2 is active.
        if (QuestController.Instance._activeQuest == null)
            return;
        if (QuestController.Instance._activeQuest.questNumber <= 2)
            return;

        // Direction runs from agent height toward the player, and the cone allows half of
        // fieldOfView on each side, for example 80° either way for 160.
        Vector3 _direction = PlayerData._playerPosition - (_transform.position + _transform.up * _agent.height);
        RaycastHit _hit;

        // All must hold: inside the cone, the first collider hit by a ray of length distToDetect
        // cast from 1.8 units up is tagged Player, and the player is more than 10 units from the
        // cop.
        if (Vector3.Angle(_direction, _transform.forward) < (fieldOfView * 0.5f) &&
        Physics.Raycast(_transform.position + _transform.up * 1.8f, _direction.normalized, out _hit, distToDetect) &&
        _hit.collider.CompareTag("Player") && Vector3.Distance(PlayerController._playerTransform.position, copTransform.position) > 10f)
        {
            Debug.DrawRay(_transform.position + _transform.up * _agent.height, _direction.normalized * distToDetect, Color.red);

            // Overwritten on every frame the player is seen, so the chase target follows the
            // player.
            PlayerData._lastSightPosition = PlayerData._playerPosition;

            NavMeshPath path = new NavMeshPath();
            _agent.CalculatePath(PlayerData._lastSightPosition, path);

            // With a complete path, the agent heads straight for the sighting; both branches also
            // require OnYardDetection.onYard.
            if (path.status == NavMeshPathStatus.PathComplete && OnYardDetection.onYard)
            {
                _agent.SetDestination(PlayerData._lastSightPosition);
                Debug.Log("PathComplete");
            }
            else if (path.status != NavMeshPathStatus.PathComplete && OnYardDetection.onYard)
            {
                Debug.Log("PathNone");

                Vector3 dirPlayAhead;

                RaycastHit mirrorDist;
                // The player is unreachable, so aim 2 units to the player's right and 1 below, or
                // to the left if something on playerMask lies within 1.5 units to the right.
                if (Physics.Raycast(PlayerController._playerTransform.position, PlayerController._playerTransform.right, out mirrorDist, 1.5f, playerMask))
                {
                    Debug.Log("Collide with " + mirrorDist.collider.name);
                    dirPlayAhead = PlayerController._playerTransform.position + Vector3.down - PlayerController._playerTransform.right.normalized * 2f;
                }
                else
                {
                    dirPlayAhead = PlayerController._playerTransform.position + Vector3.down + PlayerController._playerTransform.right.normalized * 2f;
                }

                NavMeshHit navMeshHit;
                // Snaps the chosen point onto any NavMesh area within 2 units.
                if (NavMesh.SamplePosition(dirPlayAhead, out navMeshHit, 2f, NavMesh.AllAreas))
                {
                    Vector3 posInRandomYardarea = navMeshHit.position;

                    // The reachable point replaces the stored sighting.
                    PlayerData._lastSightPosition = posInRandomYardarea;

                    _agent.SetDestination(posInRandomYardarea);
                    Debug.Log("PathRecalcPoint: " + posInRandomYardarea);
                }
                else
                {
                    // No NavMesh within 2 units: the destination is left as it was, and pursuit
                    // below still needs the agent to already have a path.
                    Debug.Log("NoneSamplePoint");
                }
            }
            // A chase starts only from a state other than Pursuit or Dizzy, on the yard, before
            // the chapter is complete, and once a path exists; later sightings only refresh the
            // destination above.
            if (_state != EnemyState.Pursuit && _state != EnemyState.Dizzy && OnYardDetection.onYard && !PlayerController._playerController.chapterComplete && _agent.hasPath)
            {
                _onPursuit = StartCoroutine(OnPursuit());
                _state = EnemyState.Pursuit;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
    }

    private void OnTriggerStay(Collider other)
    {
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Tagged objects with a Rigidbody moving faster than 1 unit per second stun the enemy;
        // slow ones, and hits while already dizzy, are ignored.
        if (collision.gameObject.CompareTag("MapObj") || collision.gameObject.CompareTag("InvObj") || collision.gameObject.CompareTag("Apple") || collision.gameObject.CompareTag("Battery"))
        {
            if (collision.gameObject.GetComponent<Rigidbody>() && _state != EnemyState.Dizzy)
            {
                if (collision.gameObject.GetComponent<Rigidbody>().velocity.magnitude > 1f)
                {
                    _onDizzy = StartCoroutine(Dizzy());
                    _state = EnemyState.Dizzy;
                }
            }
        }
    }

    /// <summary>
    /// (не используется) прыжок по OffMeshLink
    /// </summary>
    public void AIJump(OffMeshController offMeshController)
    {
    }

    /// <summary>
    /// Высчитывает сумму растояний между точек
    /// </summary>
    float CalcPathLength(Vector3 targetPosition)
    {
        NavMeshPath path = new NavMeshPath();
        if (this._agent.enabled)
            this._agent.CalculatePath(targetPosition, path);
        // Sums straight segments from the enemy through each path corner to the target. With the
        // agent disabled or no corners, the result is the straight-line distance; for example,
        // offsets of 3 and 4 on two axes give 5.
        Vector3[] allWayPoints = new Vector3[path.corners.Length + 2];
        allWayPoints[0] = this._transform.position;
        // The target is always appended, so for a partial path the gap from the last corner is
        // still counted as a straight line.
        allWayPoints[allWayPoints.Length - 1] = targetPosition;
        for (int i = 0; i < path.corners.Length; i++)
        {
            allWayPoints[i + 1] = path.corners[i];
        }

        float pathLength = 0;

        for (int i = 0; i < allWayPoints.Length - 1; i++)
        {
            pathLength += Vector3.Distance(allWayPoints[i], allWayPoints[i + 1]);
        }

        return pathLength;
    }

    public float AngleBetweenVectors(Vector3 from, Vector3 to)
    {
        // Angle in degrees from the normalised dot product; for example, (1,0,0) and (0,1,0) give
        // 90. A zero-length vector divides by zero and yields NaN.
        float alpha = Mathf.Acos(Vector3.Dot(from, to) / (from.magnitude * to.magnitude)) * 180f / Mathf.PI;
        return alpha;
    }
}
