/*
 * Finds the game's UI controls by object name when the scene loads, caches them on a singleton
 * reachable through Instance, and gives other scripts small methods to show, hide and enable them.
 * Awake assigns Instance, then InitUIElements looks up each control, registers click handlers and
 * hides panels that must start closed. Context buttons in _interactButtonsList share one screen
 * slot, and FindAndEnableCurrentInteractBtn shows one of them while hiding the rest. Timed effects
 * run as coroutines: a popup text that clears itself, and a full-screen panel that fades in and
 * out between chapters with optional callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Events; 

public class UIElementsController : MonoBehaviour
{
    public static UIElementsController Instance
    {
        get;
        private set;
    }

    public Button _jumpButton;
    public Button _pushPullButton;
    public Button _doorInteract;
    public Button _throwButton;
    public Button _interactButton;
    public Button _fireButton;
    public Button _myHomeDoor;
    public Button _taskButton;
    public Button _noteButton;

    public Button _shopButton;

    public Button _secretQuestButton;
    public Button _globusButton;

    public Button _binocularsButton;
    public Button _closeCodeLockPanel;
    public Button _closeRewardedHint;
    public Button _sitBtn;

    public GameObject rewardedTips;
    public Image _forceCircle;
    public Sprite sitDownImage;
    public Sprite standUpImage;
    public GameObject vignette;

    /// <summary>
    /// Context buttons sharing one slot; InitUIElements appends to whatever the inspector already
    /// holds.
    /// </summary>
    public List<Button> _interactButtonsList;

    public GameObject finishGamePanel;
    public GameObject _taskPanel;
    public Text _taskText;
    public Text _vendorTaskText;
    public Button _closeTaskPanel;

    public GameObject shopPanel;

    public GameObject notePanel;
    public Text notePanelText;
    public Button closeNotePanel;

    public Image chapterChangePanel;

    public GameObject codeLockPanel;
    public Text PopupText;

    public GameObject BinocularsView;

    public AdsManager adsManager;

    public GameObject uiBlockPanel;

    public GameObject settingsPanel;
    [SerializeField]
    private InitFirstNight initfirstNight;

    public GameObject noAdsPanel;

    /// <summary>
    /// Handle of the running popup timer, kept so a new popup can stop the old one.
    /// </summary>
    private Coroutine popUpCoroutine;

    public Button noAdsBtn;

    private void Awake()
    {
        adsManager = FindObjectOfType<AdsManager>();
        // A second instance removes only this component and does no lookups.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }
        Instance = this;

        InitUIElements();
    }

    void InitUIElements()
    {
        // GameObject.Find returns only active objects, so each target must be active in the scene
        // when this runs; panels are hidden only after their lookup.
        uiBlockPanel = GameObject.Find("UIBlockPanel");
        uiBlockPanel.SetActive(false);

        _jumpButton = GameObject.Find("Jump").GetComponent<Button>();

        _pushPullButton = GameObject.Find("PushPull").GetComponent<Button>();

        _doorInteract = GameObject.Find("DoorInteract").GetComponent<Button>();
        // Buttons added to the list join the shared slot; the jump, push-pull, throw and task
        // buttons stay outside it.
        _interactButtonsList.Add(_doorInteract);

        _throwButton = GameObject.Find("ThrowMapObj").GetComponent<Button>();
        InteractableOff(_throwButton);

        _interactButton = GameObject.Find("InteractBtn").GetComponent<Button>();
        _interactButtonsList.Add(_interactButton);

        _fireButton = GameObject.Find("FireBtn").GetComponent<Button>();
        _interactButtonsList.Add(_fireButton);

        _myHomeDoor = GameObject.Find("MyDoorButton").GetComponent<Button>();
        _interactButtonsList.Add(_myHomeDoor);

        _taskButton = GameObject.Find("TaskBtn").GetComponent<Button>();
        
        _noteButton = GameObject.Find("NoteBtn").GetComponent<Button>();
        _interactButtonsList.Add(_noteButton);

        _shopButton = GameObject.Find("ShopButton").GetComponent<Button>();
        _interactButtonsList.Add(_shopButton);

        _secretQuestButton = GameObject.Find("SecretQuestBtn").GetComponent<Button>();
        _interactButtonsList.Add(_secretQuestButton);

        _globusButton = GameObject.Find("GlobusBtn").GetComponent<Button>();
        _interactButtonsList.Add(_globusButton);

        _binocularsButton = GameObject.Find("BinocularsBtn").GetComponent<Button>();
        _interactButtonsList.Add(_binocularsButton);

        _closeCodeLockPanel = GameObject.Find("CloseCodeLockPanel").GetComponent<Button>();
        _closeCodeLockPanel.onClick.AddListener(CloseCodeLockPanel);

        _sitBtn = GameObject.Find("SitBtn").GetComponent<Button>();
        _sitBtn.onClick.AddListener(SitBtnClick);

        _taskPanel = GameObject.Find("Tasks");
        // Expects child 0 of Tasks to hold Text and VendorText objects; the close button is the
        // first Button found under the panel.
        _taskText = _taskPanel.transform.GetChild(0).Find("Text").GetComponent<Text>();
        _vendorTaskText = _taskPanel.transform.GetChild(0).Find("VendorText").GetComponent<Text>();
        _closeTaskPanel = _taskPanel.transform.GetComponentInChildren<Button>();
        _closeTaskPanel.onClick.AddListener(CloseTaskPanel);
        DeactivateUIObject(_taskPanel);

        chapterChangePanel = GameObject.Find("ChapterChangePanel").GetComponent<Image>();

        closeNotePanel = GameObject.Find("CloseNotePanel").GetComponent<Button>();
        notePanel = GameObject.Find("NotePanel");
        notePanelText = notePanel.transform.GetComponentInChildren<Text>();
        notePanel.SetActive(false);

        codeLockPanel = GameObject.Find("CodeLockPanel");
        codeLockPanel.SetActive(false);

        PopupText = GameObject.Find("PopupPanel").GetComponentInChildren<Text>();

        // The generic interact button starts as the visible one, then stays greyed out until
        // EnableInteractableOnEnabledInteractButton is called.
        FindAndEnableCurrentInteractBtn(_interactButton);

        DisableInteractableOnEnabledInteractButton();

        BinocularsView = GameObject.Find("BinocularsView");
        BinocularsView.SetActive(false);

        // Starts the fade-out so the panel clears after scene load: one second of delay, then
        // about four seconds at 0.25 alpha per second from full opacity.
        DisableChapterChangePanel();

        initfirstNight = FindObjectOfType<InitFirstNight>();

        _forceCircle = GameObject.Find("ForceCircle").GetComponent<Image>();
        _forceCircle.fillAmount = 0f;

        vignette = GameObject.Find("Vignette");
        vignette.SetActive(false);

        _closeRewardedHint = GameObject.Find("CloseRewardedHint").GetComponent<Button>();
        _closeRewardedHint.onClick.AddListener(CloseRewardedHintPanel);
        rewardedTips = GameObject.Find("RewardedTips");
        rewardedTips.SetActive(false);

        // These panels belong to other components and are read from the first instance of each
        // that is found.
        shopPanel = FindObjectOfType<ShopController>().ShopPanel; 
        finishGamePanel = FindObjectOfType<GameOverHelper>().GameOverPanel;
        settingsPanel = FindObjectOfType<SettingsController>().SettingsPanel;
    }

    public void ShowNoAds()
    {
        noAdsPanel.SetActive(true);
    }

    private void Start()
    {
        // The interstitial is shown only when SceneController.fromGame is false.
        if (!SceneController.fromGame)
        {
            adsManager.ShowInterstitial();
        }
    }

    void OnEnable()
    {
        
    }

    void OnDisable()
    {
        
    }

    public void OpenTaskSPanel()
    {
        _taskPanel.SetActive(true);
    }

    public void CloseTaskSPanel()
    {
        _taskPanel.SetActive(false);
    }

    public void ShowBinocularsView(bool show)
    {
        BinocularsView.SetActive(show);
    }

    void CloseTaskPanel()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        _taskPanel.SetActive(false);
    }

    public void CloseCodeLockPanel()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        codeLockPanel.SetActive(false);
    }

    public void CloseRewardedHintPanel()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        rewardedTips.SetActive(false);
    }

    public void ShowPopup(string text)
    {
        // Stopping the older timer keeps it from clearing the new text early: with popup A at t=0
        // and B at t=2, B would vanish at t=3; instead it stays until t=5.
        if (popUpCoroutine != null)
        {
            StopCoroutine(popUpCoroutine);
        }
        popUpCoroutine = StartCoroutine(ShowPopupText(text));
    }



    public void SitBtnClick()
    {
        // The sprite is chosen from the animator's Sit flag after SitStand runs, so a seated
        // player sees the stand-up image.
        PlayerController._playerController.SitStand();
        if (PlayerController._playerController._animator.GetBool("Sit"))
            _sitBtn.image.sprite = standUpImage;
        else
            _sitBtn.image.sprite = sitDownImage;
    }

    IEnumerator ShowPopupText(string text)
    {
        PopupText.text = text;
        yield return new WaitForSeconds(3.0f);
        PopupText.text = string.Empty;
    }

    public void DeactivateUIObject(GameObject uiObj)
    {
        uiObj.SetActive(false);
    }

    public void ActivateUIObject(GameObject uiObj)
    {
        uiObj.SetActive(true);
    }

    public void FindAndEnableCurrentInteractBtn(Button currentButton) 
    {
        // Every other list button is hidden; if currentButton is not in the list, all listed
        // buttons are hidden and it is still shown.
        List<Button> interactBtnToDisable = _interactButtonsList.FindAll(b => b != currentButton);
        for (int i = 0; i < interactBtnToDisable.Count; i++) 
        {
            interactBtnToDisable[i].gameObject.SetActive(false);
        }
        currentButton.image.sprite = Resources.Load<Sprite>("Sprites/action");
        currentButton.gameObject.SetActive(true);
    }

    public void DisableInteractableOnEnabledInteractButton() 
    {
        // Acts on the first active button in list order and expects one to be active.
        Button _activeBtn = _interactButtonsList.Find(b => b.gameObject.activeSelf);
        _activeBtn.interactable = false;
        _activeBtn.image.sprite = Resources.Load<Sprite>("Sprites/action");
    }

    public void DisableInteractableOnEnabledInteractButton(Button button)
    {
        button.interactable = false;
        button.image.sprite = Resources.Load<Sprite>("Sprites/action");
    }
    public void EnableInteractableOnEnabledInteractButton()
    {
        // Same lookup as DisableInteractableOnEnabledInteractButton, but the sprite is left
        // unchanged.
        Button _activeBtn = _interactButtonsList.Find(b => b.gameObject.activeSelf);
        _activeBtn.interactable = true;
    }

    public void InteractableOn(Button button) 
    {
        button.interactable = true;
    }

    public void InteractableOff(Button button)
    {
        button.interactable = false;
    }

    public void EnableChapterChangePanel(bool startDisabler, bool changeDayNIght, System.Action<int> callback = null, System.Action callback2 = null)
    {
        // callback receives the stored currentChapter and is invoked only when changeDayNIght is
        // true; callback2 runs last, if given.
        StartCoroutine(ChangeChapterPanelEnabler(startDisabler, changeDayNIght, callback, callback2));
    }

    public void DisableChapterChangePanel()
    {
        StartCoroutine(ChangeChapterPanelDisabler());
    }

    IEnumerator ChangeChapterPanelEnabler(bool startDisabler, bool changeDayNIght, System.Action<int> callback = null, System.Action callback2 = null)
    {
        // With raycastTarget on, the panel blocks touches on UI beneath it during the fade.
        chapterChangePanel.raycastTarget = true;
        chapterChangePanel.gameObject.SetActive(true);
        yield return null;
        // Alpha grows by 0.25 per second of frame time, so from 0 it reaches 1 in about four
        // seconds; it may step slightly past 1 before the loop ends.
        while (chapterChangePanel.color.a < 1.0f)
        {
            chapterChangePanel.color += new Color(0, 0, 0, 0.25f) * Time.deltaTime;
            yield return null;
        }

        if (changeDayNIght)
        {
            // Chapter 2 runs the first-night setup before the callback.
            if (PlayerPrefs.GetInt("currentChapter") == 2)
            {
                initfirstNight.InitFirstNIghtObjects();
            }
            callback(PlayerPrefs.GetInt("currentChapter"));
        }

        yield return new WaitForSeconds(1.0f);

        if (startDisabler)
        {
            // The fade-out is started but not awaited, so callback2 runs right away while the
            // panel is still opaque.
            DisableChapterChangePanel();
        }

        if (callback2 != null)
        {
            callback2();
        }
    }

    IEnumerator ChangeChapterPanelDisabler()
    {
        // Touches pass through as soon as the fade-out starts, through the one-second wait and the
        // fade.
        chapterChangePanel.raycastTarget = false;
        yield return new WaitForSeconds(1.0f);
        while (chapterChangePanel.color.a > 0.0f)
        {
            chapterChangePanel.color -= new Color(0, 0, 0, 0.25f) * Time.deltaTime;
            yield return null;
        }
        // Deactivated only once alpha reaches 0 or below.
        chapterChangePanel.gameObject.SetActive(false);
    }


}
