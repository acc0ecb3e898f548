/*
 * Drives a placed sound, cryo or electro trap. StartThisTrap arms it after two seconds, and the
 * sphere trigger counts Player, Cop and Enemy colliders. When one stays past timeToActivate the
 * trap fires, with a warning sound and animation before that point. Firing runs TrapWorkProcess
 * for workTime seconds: a sound trap lures the enemy, while cryo and electro traps affect whoever
 * was flagged. Afterwards the trap is disarmed and player control is restored. Shock bullets
 * entering the trigger change the charge state, and StopThisTrap resets everything directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Trap : MonoBehaviour
{
    public WhoSetTheTrap whoSetTheTrap;
    public TrapType trapType;
    public TrapStatus trapStatus;
    public TrapChargeStatus trapChargeStatus;

    /// <summary>
    /// Set by ActivateTrap and cleared when TrapWorkProcess ends or by StopThisTrap. It keeps a
    /// second work coroutine from starting.
    /// </summary>
    public bool worked = false;
    public float timeToActivate = 1f;
    public float workTime = 12;
    [SerializeField] private float detectRadius = 3f;
    
    public AudioClip warningSignal;
    public AudioClip trapSound;

    [SerializeField] private Animator animator;
    [SerializeField] private SphereCollider attachedTrigger;

    /// <summary>
    /// Seconds of stay time accumulated in the trigger, compared with timeToActivate in
    /// OnTriggerStay.
    /// </summary>
    [SerializeField] private float timeFromDetected = 0f;
    /// <summary>
    /// Number of Player, Cop and Enemy colliders inside. It is clamped to zero before each change,
    /// so counting never starts from a negative value.
    /// </summary>
    [SerializeField] private int inTriggerCounter = 0;

    [SerializeField] private Vector3 startRuporPos;
    [SerializeField] private GameObject _particleSystem;
    
    /// <summary>
    /// These flags are set in OnTriggerStay when the trap fires and tell TrapWorkProcess whom to
    /// affect. All of them are cleared when it ends.
    /// </summary>
    [SerializeField] private bool playerOnTrap;
    
    [SerializeField] private bool copOnTrap;

    [SerializeField] private bool enemyOnTrap;

    static public event Action onTrap;

    /// <summary>
    /// Guards Freez so that only one FreezCamera coroutine runs at a time.
    /// </summary>
    private bool frozen = false;
    
    /// <summary>
    /// Setting the radius also resizes the sphere trigger, which needs Start to have cached
    /// attachedTrigger first.
    /// </summary>
    public float DetectRadius
    {
        get
        {
            return detectRadius;
        }

        set
        {
            detectRadius = value;
            SetTriggerRadius();
        }
    }
    
    void LateUpdate()
    {
        // Rotation is forced to zero every frame so the trap stays upright whatever it is parented
        // to.
        transform.eulerAngles = Vector3.zero;

        // For sound traps the Activate animator flag simply mirrors trapStatus each frame.
        if (trapType == TrapType.SoundTrap && trapStatus == TrapStatus.active)
        {
            animator.SetBool("Activate", true);
        }
        else if (trapType == TrapType.SoundTrap && trapStatus == TrapStatus.notActive)
        {
            animator.SetBool("Activate", false);
        }
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        attachedTrigger = GetComponent<SphereCollider>();
        

        if (trapType == TrapType.SoundTrap)
        {
            // Caches this named child's local position so that StopThisTrap can put it back.
            startRuporPos = transform.Find("Cube.002_Cube.004").localPosition;
            _particleSystem = null;
        }
        else
        {
            // Non-sound traps need a ParticleSystem child, which stays hidden until the trap
            // fires.
            _particleSystem = GetComponentInChildren<ParticleSystem>().gameObject;
            _particleSystem.SetActive(false);
        }


        SetTriggerRadius();
    }

    private void SetTriggerRadius()
    {
        attachedTrigger.radius = DetectRadius;
    }
    
    public void StartThisTrap(WhoSetTheTrap _whoSetTheTrap)
    {
        float startWaitingTime;
        // Both branches wait two seconds.
        if (_whoSetTheTrap.Equals(WhoSetTheTrap.player))
        {
            startWaitingTime = 2f;
        }
        else
        {
            startWaitingTime = 2f;
        }

        StartCoroutine(TrapStarter(startWaitingTime));
        // Assigned after the coroutine starts, which works because TrapStarter reads it only after
        // its wait.
        whoSetTheTrap = _whoSetTheTrap;
    }

    private IEnumerator TrapStarter(float startWaitingTime)
    {
        yield return new WaitForSeconds(startWaitingTime);
        trapStatus = TrapStatus.active;
        // A discharged trap becomes active but skips its Activate animation. Traps set by the
        // enemy are recharged here.
        if (trapChargeStatus != TrapChargeStatus.discharged)
        {
            animator.SetBool("Activate", true);
        }

        if (whoSetTheTrap == WhoSetTheTrap.enemy)
        {
            trapChargeStatus = TrapChargeStatus.charged;
        }
    }
    
    public void StopThisTrap()
    {
        trapStatus = TrapStatus.notActive;
        Debug.Log($"This {trapType} disabled ( ͡° ͜ʖ ͡°)");
        timeFromDetected = 0f;
        inTriggerCounter = 0;
        animator.SetBool("Activate", false);
        animator.SetBool("Warning", false);
        animator.SetBool("Worked", false);

        if (trapType != TrapType.SoundTrap)
        {
            _particleSystem.SetActive(false);
        }
        else
        {
            transform.Find("Cube.002_Cube.004").localPosition = startRuporPos;
        }

        worked = false;

        // Ends any TrapStarter, TrapWorkProcess or FreezCamera coroutine this component started.
        StopAllCoroutines();
    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (trapStatus == TrapStatus.notActive) return;

        if (other.CompareTag("Player") || other.CompareTag("Cop") || other.CompareTag("Enemy"))
        {
            // A negative count is reset before counting, and the first collider to enter restarts
            // the detection timer.
            if (inTriggerCounter < 0)
            {
                inTriggerCounter = 0;
            }

            inTriggerCounter++;

            if (inTriggerCounter == 1)
            {
                timeFromDetected = 0f;
            }
        }

        // Handled for any active trap, whatever the collider's tag. Cryo and sound traps lose
        // their charge. An electro trap goes from discharged to charged, and from any other state
        // to doublePower with a detect radius of 4.5. Example: a charged electro trap that is hit
        // becomes doublePower at radius 4.5.
        if (other.GetComponent<Bullet>() && other.GetComponent<Bullet>().IsShockBullet)
        {
            switch (trapType)
            {
                case TrapType.CryoTrap:
                    trapChargeStatus = TrapChargeStatus.discharged;
                    break;
                case TrapType.ElectroTrap:
                    trapChargeStatus = trapChargeStatus == TrapChargeStatus.discharged
                        ? TrapChargeStatus.charged
                        : TrapChargeStatus.doublePower;
                        
                    if (trapChargeStatus == TrapChargeStatus.doublePower)
                    {
                        DetectRadius = 4.5f;
                    }
                        
                    break;
                case TrapType.SoundTrap:
                    trapChargeStatus = TrapChargeStatus.discharged;
                    break;
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (trapStatus == TrapStatus.notActive) return;
        
        if (other.CompareTag("Player") || other.CompareTag("Cop") || other.CompareTag("Enemy"))
        {
            if (inTriggerCounter < 0)
            {
                inTriggerCounter = 0;
            }

            inTriggerCounter--;

            // When the last tracked collider leaves, the timer and Warning are reset and the cop
            // and enemy flags are cleared. playerOnTrap is left for TrapWorkProcess to clear.
            if (inTriggerCounter == 0)
            {
                timeFromDetected = 0f;
                animator.SetBool("Warning", false);
                copOnTrap = enemyOnTrap = false;
            }
        }
    }

    private IEnumerator FreezCamera(float time)
    {
        frozen = true;
        // Enables the GlowEffect on the object named FirstPersonCharacter for the given seconds,
        // then disables it.
        GameObject.Find("FirstPersonCharacter").GetComponent<GlowEffect>().enabled = true;
        yield return new WaitForSeconds(time);
        GameObject.Find("FirstPersonCharacter").GetComponent<GlowEffect>().enabled = false;
        frozen = false;
    }

    private void Freez(float time)
    {
        if (frozen == true) return;
        StartCoroutine(FreezCamera(time));
    }

    private void OnTriggerStay(Collider other)
    {
        if (trapStatus == TrapStatus.notActive) return;
        // Discharged traps neither warn nor fire.
        if (trapChargeStatus == TrapChargeStatus.discharged) return;
        
        if (other.CompareTag("Player") || other.CompareTag("Cop") || other.CompareTag("Enemy"))
        {
            // The timer grows once per stay call for each tracked collider, so two colliders
            // inside reach timeToActivate roughly twice as fast.
            timeFromDetected += Time.deltaTime;

            if (timeFromDetected > timeToActivate)
            {
                if (trapStatus == TrapStatus.active 
                    && (trapChargeStatus == TrapChargeStatus.charged || trapChargeStatus == TrapChargeStatus.doublePower))
                {
                    // ActivateTrap does nothing while worked is set, but the tag checks below
                    // still run for each collider that crosses the threshold. A cryo trap
                    // discharges and freezes the player for workTime. An electro trap discharges,
                    // blocks the player's movement, jumping and looking, shows the UI block panel
                    // and marks playerOnTrap. Enemy and cop are only flagged here.
                    ActivateTrap();
                    if (trapType == TrapType.CryoTrap || trapType == TrapType.ElectroTrap)
                    {
                        if (other.CompareTag("Player") && trapType == TrapType.CryoTrap)
                        {
                            Debug.Log("Player_Off");
                            trapChargeStatus = TrapChargeStatus.discharged;
                            PlayerController._playerController.Freez(workTime);
                        }
                        else if (other.CompareTag("Player") && trapType == TrapType.ElectroTrap)
                        {
                            trapChargeStatus = TrapChargeStatus.discharged;
                            PlayerController._playerController.jumpDisabled = true;
                            PlayerController._playerController.controlDisabled = true;
                            PlayerController._firstPersonController.CanRotate = false;
                            UIElementsController.Instance.uiBlockPanel.SetActive(true);
                            playerOnTrap = true;
                            UIElementsController.Instance.ShowPopup("You are paralyzed");
                        }
                        else if (other.CompareTag("Enemy"))
                        {
                            enemyOnTrap = true;
                        }
                        else if (other.CompareTag("Cop"))
                        {
                            copOnTrap = true;
                        }
                        
                    }
                    // Resetting the timer means any further firing needs another full
                    // timeToActivate.
                    timeFromDetected = 0f;
                }
            }
            else
            {
                // Below the threshold, the warning sound plays on every stay call and the Warning
                // animation is set.
                if (worked == false
                    && trapChargeStatus != TrapChargeStatus.discharged
                    && trapStatus == TrapStatus.active)
                {
                    AudioController.Instance.PlayTrapSound(warningSignal);
                    animator.SetBool("Warning", true);
                }
            }
        }
    }

    

    public void ActivateTrap()
    {
        if (!worked)
        {
            onTrap?.Invoke();

            StartCoroutine(TrapWorkProcess());
            worked = true;
        }
    }

    private IEnumerator TrapWorkProcess()
    {
        if (trapType != TrapType.SoundTrap)
        {
            _particleSystem.SetActive(true);
        }

        animator.SetBool("Worked", true);

        float startTime = Time.time;

        // Runs once per frame until workTime seconds have passed.
        while (Time.time - startTime < workTime)
        {
            if (trapType == TrapType.SoundTrap)
            {
                // Each frame a sound trap plays its sound, sets player noise to 2 and sends the
                // enemy toward the trap's position.
                AudioController.Instance.PlayTrapSound(trapSound);
                PlayerController._playerController.NoiseLevel = 2;

                EnemyController._enemyController.StartWalkToNoise(transform.position, 3);
            }
            else
            {
                if (enemyOnTrap)
                {
                    if (trapType == TrapType.ElectroTrap)
                    {
                        // Paralysis gets the remaining work time. Example: with workTime 12 and 4
                        // seconds elapsed, 8 seconds.
                        EnemyController._enemyController.ParallizedFromTrap("Shock", workTime - (Time.time - startTime));
                        
                    }
                    else if (trapType == TrapType.CryoTrap)
                    {
                        EnemyController._enemyController
                            .ParallizedFromTrap("Freeze", workTime - (Time.time - startTime));
                    }

                    // Cryo traps discharge as soon as an enemy, cop or player is flagged. Other
                    // traps are discharged after the loop.
                    if (trapType == TrapType.CryoTrap)
                    {
                        trapChargeStatus = TrapChargeStatus.discharged;
                    }
                }

                if (copOnTrap)
                {
                    if (trapType == TrapType.ElectroTrap)
                    {
                        CopController.copController.ParallizedFromTrap("Shock", workTime - (Time.time - startTime));
                    }
                    else if (trapType == TrapType.CryoTrap)
                    {
                        CopController.copController.ParallizedFromTrap("Freeze", workTime - (Time.time - startTime));
                    }

                    if (trapType == TrapType.CryoTrap)
                    {
                        trapChargeStatus = TrapChargeStatus.discharged;
                    }
                }

                if (playerOnTrap)
                {
                    if (trapType == TrapType.ElectroTrap)
                    {
                        // A paralysed player is lifted 0.2 units on every third frame while the
                        // electro trap works.
                        if (Time.frameCount % 3 == 0)
                            PlayerController._playerTransform.position += new Vector3(0, 0.2f, 0);
                    }

                    if (trapType == TrapType.CryoTrap)
                    {
                        trapChargeStatus = TrapChargeStatus.discharged;
                    }
                }
            }

            yield return null;
        }

        // Only cryo traps keep their charge state after the loop, and it is already discharged if
        // they caught anything.
        if (trapType != TrapType.CryoTrap)
        {
            trapChargeStatus = TrapChargeStatus.discharged;
        }

        worked = false;
        trapStatus = TrapStatus.notActive;

        timeFromDetected = 0f;
        inTriggerCounter = 0;
        animator.SetBool("Activate", false);
        animator.SetBool("Warning", false);
        animator.SetBool("Worked", false);

        if (trapType != TrapType.SoundTrap)
        {
            _particleSystem.SetActive(false);
        }
        
        // Player control and the UI block panel are restored at the end whether or not the player
        // was caught.
        PlayerController._playerController.jumpDisabled = false;
        PlayerController._playerController.controlDisabled = false;
        PlayerController._firstPersonController.CanRotate = true;
        playerOnTrap = copOnTrap = enemyOnTrap = false;
        UIElementsController.Instance.uiBlockPanel.SetActive(false);
    }
}
