/*
 * Ends the chapter when a chosen door opens. OnEnable subscribes EnablePanel to that door's
 * OpenDoorEvent. EnablePanel marks the chapter complete, sends an analytics event and starts
 * PlayVideo. PlayVideo shows the game-over panel with the video drawn into a RawImage. The panel's
 * buttons open FBLink or return to the main menu after an interstitial ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class GameOverHelper : MonoBehaviour
{
    public GameObject GameOverPanel;

    public Doors EventDoors;

    public Button FacebookButton;
    public VideoPlayer Video;
    public RawImage VideoImage;
    public Button ToMenu;
    public GameObject crosspromo;
    public string FBLink = "https://www.facebook.com/pg/ExamplePage";

    void Start()
    {
        Video = GetComponent<VideoPlayer>();
        VideoImage = GameOverPanel.GetComponentInChildren<RawImage>();
        FacebookButton.onClick.AddListener(OpenFacebook);
        ToMenu.onClick.AddListener(ToMenuClick);
        crosspromo.SetActive(false);
    }
    
    private void OnEnable()
    {
        // OnEnable runs before Start, so EventDoors must already be assigned in the inspector.
        EventDoors.OpenDoorEvent += EnablePanel;
    }

    private void OnDisable()
    {
        EventDoors.OpenDoorEvent -= EnablePanel;
    }

    private void EnablePanel()
    {
        PlayerController._playerController.chapterComplete = true;
        UIElementsController.Instance.EnableChapterChangePanel(false, false, null, null);
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // With version 1.0, StartsCount 1 and chapter 2, the parameter key is
        // 1.0-fs1-2-chapter_finish and the event name below is 1.0-fs1-chapter_finish-ch2.
        parameters.Add(Application.version + "-fs" + PlayerPrefs.GetInt("StartsCount") + "-" + PlayerPrefs.GetInt("currentChapter") +"-chapter_finish", "");
        // 1 only on the first start; every later start gives 0.
        int isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;
        AppsFlyer.trackRichEvent(Application.version + "-fs" + isFirstLaunch + "-chapter_finish-ch" + PlayerPrefs.GetInt("currentChapter"), parameters);
        StartCoroutine(PlayVideo());
    }

    IEnumerator PlayVideo()
    {
        EnemyController._enemyController.StartWaitOnPointFinal();
        Video.Prepare();
        // Waits at least four seconds, then checks once a second until the video is prepared, so
        // the panel never shows an unready texture.
        yield return new WaitForSeconds(4);
        while (Video.isPrepared == false)
        {
            yield return new WaitForSeconds(1);
        }

        GameOverPanel.SetActive(true);
        crosspromo.SetActive(true);
        // White leaves the video texture untinted.
        VideoImage.color = Color.white;
        VideoImage.texture = Video.texture;
        Video.Play();
    }
    
    void OpenFacebook()
    {
        Application.OpenURL(FBLink);
    }

    void ToMenuClick()
    {
        UIElementsController.Instance.adsManager.ShowInterstitial();
        SceneController.fromGame = true;
        SceneController.LoadMainMenu();
    }
}
