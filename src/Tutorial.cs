/*
 * Runs the first-play tutorial hints on the game's UI and shows or hides context hints in response
 * to static events from the player, quest and inventory scripts. Setup finds each hint object by
 * name and hides it. Then, unless the scene is Level_2 or the tutorial stage stored in PlayerPrefs
 * is past 1, it starts two coroutines that walk the player through moving and looking around
 * before the first quest starts. One-time hints store a PlayerPrefs key when shown so they are not
 * repeated.
 */
using CnControls;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.FirstPerson;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances remove themselves.
    /// </summary>
    public static Tutorial _tutorial;
    public Image joyHint;
    public Image joyStick;

    public Image camMoveHint;

    public Image taskListHint;
    private float taskListHintTime;

    public GameObject hearingHint;
    public GameObject pushPullHint;
    public GameObject invSlotHint;

    /// <summary>
    /// Time.time when the hearing hint was last shown; the hint stays up at least 5 seconds from
    /// this moment.
    /// </summary>
    private float startHearHintTime;

    /// <summary>
    /// Becomes true once a visible task list hint is closed through TaskHintDisabler, and gates the
    /// hearing hint.
    /// </summary>
    public bool timeForHearingHint;

    /// <summary>
    /// Set when the camera was moved before the camera hint appeared, so MoveCamHint exits without
    /// showing it.
    /// </summary>
    private bool moveCamLearned;

    /// <summary>
    /// Camera axis values at setup; movement is detected as any change from this pair.
    /// </summary>
    private Vector2 startMousePosition;

    
    private void Awake()
    {
        pushPullHint = GameObject.Find("PushPullHint");
        pushPullHint.SetActive(false);
        InitSingleton();
    }

    void InitSingleton()
    {
        if (_tutorial != null)
        {
            // A duplicate removes the Tutorial component on its object and skips all setup,
            // leaving _tutorial on the first instance.
            Destroy(GetComponent<Tutorial>());
            return;
        }
        _tutorial = this;

        InitTutorObjects();
    }

    void InitTutorObjects()
    {
        // Must be read before the coroutines start, because both compare against it.
        startMousePosition = new Vector2 (CnInputManager.GetAxis("Horizontal_M"), CnInputManager.GetAxis("Vertical_M"));
        // Stage 1 means the intro hints still need to run; JoyHint later stores 2.
        if (!PlayerPrefs.HasKey("Tutorial"))
        {
            PlayerPrefs.SetInt("Tutorial", 1);
        }

        joyHint = GameObject.Find("JoyHint").GetComponent<Image>();
        joyHint.gameObject.SetActive(false);
        joyStick = GameObject.Find("Stick").GetComponent<Image>();

        camMoveHint = GameObject.Find("CamMoveHint").GetComponent<Image>();
        camMoveHint.gameObject.SetActive(false);

        taskListHint = GameObject.Find("TaskHint").GetComponent<Image>();
        taskListHint.gameObject.SetActive(false);

        hearingHint = GameObject.Find("HearingHint");
        hearingHint.SetActive(false);

        invSlotHint = GameObject.Find("InvSlotHint");
        invSlotHint.SetActive(false);

        // Level_2 still hides every hint above but never runs the intro coroutines.
        if (SceneController.ActiveSceneName() == "Level_2")
            return;

        if (PlayerPrefs.GetInt("Tutorial") == 1)
        {
            // Both coroutines run side by side: JoyHint chains into MoveCamHint, while
            // MoveCamHintLearned watches for early camera movement.
            StartCoroutine(JoyHint());

            StartCoroutine(MoveCamHintLearned());
        }
    }

    private void OnEnable()
    {
        // Static events hold a reference to this instance, so each subscription is removed again
        // in OnDisable.
        QuestController.StartQuestEvent += TaskHintEnabler;
        FirstPersonController.StartRun += HearingHintEnabler;
        FirstPersonController.StopRun += HearingHintDisabler;
        PlayerController.PushPullHint += EnablePushPullHint;
        PlayerRaycaster.OffTarget += DisablePushPullHintAuto;
        Inventory.InvSlotHintEvent += InvSlotHintEnabler;
    }

    private void OnDisable()
    {
        QuestController.StartQuestEvent -= TaskHintEnabler;
        FirstPersonController.StartRun -= HearingHintEnabler;
        FirstPersonController.StopRun -= HearingHintDisabler;
        PlayerController.PushPullHint -= EnablePushPullHint;
        PlayerRaycaster.OffTarget -= DisablePushPullHintAuto;
        Inventory.InvSlotHintEvent -= InvSlotHintEnabler;
    }

    private void Update()
    {
        
    }

    IEnumerator MoveCamHintLearned()
    {
        while (new Vector2(CnInputManager.GetAxis("Horizontal_M"), CnInputManager.GetAxis("Vertical_M")) == startMousePosition)
        {
            yield return null;
        }

        if (camMoveHint.gameObject.activeSelf) // the camera hint is shown: MoveCamHint starts the quest
            yield break;

        // The camera was moved before its hint appeared, so this flag makes MoveCamHint skip the
        // hint and this path starts the quest: 5 seconds, then once the joystick hint is hidden, 2
        // more seconds.
        moveCamLearned = true;

        yield return new WaitForSeconds(5.0f);

        while (joyHint.gameObject.activeSelf)
            yield return null;

        yield return new WaitForSeconds(2.0f);
        QuestController.Instance.InitQuestStart();
    }

    IEnumerator JoyHint()
    {
        joyHint.gameObject.SetActive(true);
        Vector2 startJoyPos = joyStick.rectTransform.anchoredPosition;
        // Movement is detected by the on-screen stick leaving its resting anchored position.
        while (joyStick.rectTransform.anchoredPosition == startJoyPos) 
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);
        joyHint.gameObject.SetActive(false);

        yield return new WaitForSeconds(2f);
        // Storing 2 keeps later scene loads from running the intro coroutines again.
        PlayerPrefs.SetInt("Tutorial", 2);

        StartCoroutine(MoveCamHint());
    }

    IEnumerator MoveCamHint()
    {
        if (moveCamLearned)
            yield break;

        camMoveHint.gameObject.SetActive(true);
        while (new Vector2(CnInputManager.GetAxis("Horizontal_M"), CnInputManager.GetAxis("Vertical_M")) == startMousePosition)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2.0f);
        camMoveHint.gameObject.SetActive(false);

        yield return new WaitForSeconds(2.0f);
        QuestController.Instance.InitQuestStart();
    }

    public void TaskHintEnabler()
    {
        // Only the quest numbered 0 shows the task list hint.
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 0)
        {
            taskListHint.gameObject.SetActive(true);
            taskListHintTime = Time.time;
            if (taskListHintTime + 2f < Time.time)
                taskListHint.gameObject.SetActive(false);
        }
    }

    public void TaskHintDisabler()
    {
        if (taskListHint && taskListHint.gameObject.activeSelf)
        {
            taskListHint.gameObject.SetActive(false);

            timeForHearingHint = true;
        }
    }

    public void HearingHintEnabler()
    {
        // Requires the HearHint preference, stored outside this class, to be 1.
        if (PlayerPrefs.GetInt("HearHint") == 1 && timeForHearingHint)
        {
            hearingHint.SetActive(true);
            startHearHintTime = Time.time;
        }
    }

    public void HearingHintDisabler()
    {
        if (PlayerPrefs.GetInt("HearHint") == 1 )
        {
            // Keeps the hint up for at least 5 seconds: if it was shown at t=10 and the run stops
            // at t=12, the coroutine hides it at t=15; if the run stops at t=16, it hides at once.
            if (startHearHintTime + 5.0f < Time.time)
            {
                hearingHint.SetActive(false);
                return;
            }
            StartCoroutine(HearHintDisablerCor());
        }
    }

    IEnumerator HearHintDisablerCor()
    {
        while (startHearHintTime + 5.0f > Time.time)
        {
            yield return null;
        }

        hearingHint.SetActive(false);
    }

    public void EnablePushPullHint()
    {
        // Shown only while the key is absent; setting it stops repeats.
        if (!PlayerPrefs.HasKey("PushPullHint"))
        {
            PlayerPrefs.SetInt("PushPullHint", 1);
            pushPullHint.SetActive(true);
        }
    }

    public void DisablePushPullHintAuto()
    {
        if (pushPullHint.activeSelf)
        {
            pushPullHint.SetActive(false);
            // Losing the target deletes the key, so the hint can appear again later;
            // DisablePushPullHint keeps the key, so the hint stays suppressed.
            PlayerPrefs.DeleteKey("PushPullHint");
        }
    }

    public void DisablePushPullHint()
    {
        if (pushPullHint.activeSelf)
        { 
            pushPullHint.SetActive(false);
        }
    }
    public void InvSlotHintEnabler()
    {
        // Shown once; the stored key keeps later calls from showing it while the key remains.
        if (!PlayerPrefs.HasKey("InvSlotHint"))
        {
            PlayerPrefs.SetInt("InvSlotHint", 1);
            invSlotHint.SetActive(true);
        }
    }

    public void InvSlotHintDisabler()
    {
        invSlotHint.SetActive(false);
    }
}
