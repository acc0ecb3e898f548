/*
 * Drives the loading screen shown before a level. It picks a random background and fills a
 * progress bar in random steps. Once the bar is full, it shows a pulsing tap prompt and loads the
 * scene named in SceneController.loadedLevelName after the player taps. Awake finds every UI
 * object by name and overwrites the serialized fields, so those names must exist in the scene.
 * TapPanel's static OnClick event sets the clicked flag and is subscribed only while this
 * component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

//Loading Data when we start next scene
public class LoadingController : MonoBehaviour
{
    //Images for background
    public List<Sprite> images = new List<Sprite>();
    public Image backGround;

    public GameObject progressBar;
    public GameObject tapText;
    public Image progressImage;
    public GameObject tapPanel;
    public AdsManager adsManager;

    public GameObject noAds;
    public GameObject adText;

    private bool clicked;
    private bool started;
    private bool isUp;

    private Text text;

    private void Awake()
    {
        backGround = GameObject.Find("BackgroundImage").GetComponent<Image>();
        if(images.Count > 0) {
            // Random.Range with ints excludes the upper bound, so every index from 0 to Count-1 is
            // valid.
            backGround.sprite = images[UnityEngine.Random.Range(0, images.Count)];
        }
        progressBar = GameObject.Find("ProgressBar");
        tapText = GameObject.Find("TapText");
        tapText.SetActive(false);
        text = tapText.GetComponent<Text>();
        progressImage = GameObject.Find("Progress").GetComponent<Image>();
        progressImage.fillAmount = 0;
        tapPanel = GameObject.Find("TapPanel");
        tapPanel.SetActive(false);
        clicked = false;
        adsManager = GameObject.FindObjectOfType<AdsManager>();
        
        Debug.Log(SceneController.loadedLevelName);
        
        started = false;
        isUp = false;
        noAds = GameObject.Find("NoAds");
        adText = GameObject.Find("AdText");
        // Both branches hide the NoAds button here. With ads enabled, the ad text stays visible
        // and the button is shown again once loading completes.
        if (Settings.NoAds)
        {
            noAds.SetActive(false);
            adText.SetActive(false);
        }
        else
        {
          noAds.SetActive(false);
        }

        // The launch event is sent only when this screen was not reached from the game.
        if (!SceneController.fromGame)
        {
            StartEvent();
        }
    }

    private void StartEvent()
    {

        // The flag is 1 only when StartsCount is exactly 1; a missing key reads as 0 and gives 0.
        int isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;
        Dictionary<string, string> eventValue = new Dictionary<string, string>();
        // The parameter key carries the raw start count, while the event name carries the 0/1
        // flag. A count of 3 gives "-fs3-menu_main-launch" in the key and "-fs0-launch-menu_main"
        // in the name.
        eventValue.Add(Application.version + "-fs" + PlayerPrefs.GetInt("StartsCount") + "-menu_main-launch", "");
        AppsFlyer.trackRichEvent(Application.version + "-fs" + isFirstLaunch + "-launch" + "-menu_main", eventValue);
    }


    private void OnEnable()
    {
        TapPanel.OnClick += ClickReaction;
    }

    private void OnDisable()
    {
        TapPanel.OnClick -= ClickReaction;
    }

    private void ClickReaction()
    {
         clicked = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!clicked && tapText.activeSelf)
        {
            if (!isUp)
            {
                // Alpha changes by 0.5 per second, so fading from 1 down below 0.1 takes about 1.8
                // seconds before the prompt turns back up.
                text.color -= new Color(0, 0, 0, 0.5f * Time.deltaTime);
                if (text.color.a < 0.1f)
                {
                    isUp = true;
                }
            }
            else if (isUp)
            {
                text.color += new Color(0, 0, 0, 0.5f * Time.deltaTime);
                if (text.color.a >= 0.99f)
                {
                    isUp = false;
                }
            }
        }

        if (progressImage.fillAmount < 1)
        {
            AddProgress();
        }
        else
        {
            progressBar.SetActive(false);
            tapPanel.SetActive(true);
            tapText.SetActive(true);
            if (!Settings.NoAds)
            {
                noAds.SetActive(true);
            }

        }

        // The started flag makes LoadScene run only once, even though Update keeps running until
        // the new scene replaces this one.
        if(clicked && progressImage.fillAmount >= 1 && !started)
        {
            started = true;
            adsManager.HideBanner();
            SceneManager.LoadScene(SceneController.loadedLevelName);
        }
        Debug.Log("Loading!!!");
    }

    private void AddProgress()
    {
        // One random step of 0 to 0.3 is added every 50th frame. At about 0.15 per step on
        // average, the bar fills in roughly seven steps, or about 350 frames.
        if (Time.frameCount % 50 == 0)
        {
            progressImage.fillAmount += UnityEngine.Random.Range(0.0f, 0.3f);
        }
    }
}
