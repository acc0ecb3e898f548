/*
 * Wires the main menu buttons, found by object name, to start a new game, continue a saved one, or
 * open the ad-removal panel. New Game and Continue both go through SceneController's loading scene
 * to the same level with the banner shown. The only difference is that New Game wipes saved
 * progress first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class MainMenu : MonoBehaviour
{

    private Button _playButton;
    private Button _continue;
    private AdsManager adsManager;

    private Button _noAdsButton;
    private GameObject _noAdsPanel;

    // Start is called before the first frame update
    void Start()
    {
        _playButton = GameObject.Find("Play").GetComponent<Button>();
        _playButton.onClick.AddListener(Play);

        _continue = GameObject.Find("Continue").GetComponent<Button>();
        _continue.onClick.AddListener(ContinueClick);

        //We have save data so we can load level
        if (PlayerPrefs.HasKey("CurrentQuest"))
        {
            _continue.interactable = true;
        }
        else
        {
            _continue.interactable = false;
        }
        
        adsManager = GameObject.FindObjectOfType<AdsManager>();

        _noAdsButton = GameObject.Find("NoAds").GetComponent<Button>();
        _noAdsButton.onClick.AddListener(OpenNoAdsPanel);

        _noAdsPanel = GameObject.Find("NoAdsPanel");
        _noAdsPanel.SetActive(false);
        AudioController.Instance.SetMusic(GameState.Menu);
    }

    void OpenNoAdsPanel()
    {
        _noAdsPanel.SetActive(true);
    }


    public void Play()
    {
        SceneController.fromGame = false;
        AudioController.Instance.PlaySound(Clips.Button);
        // A new game removes the inventory save file and all PlayerPrefs, keeping only the
        // ad-removal state.
        string playerPath = Application.persistentDataPath + "/save_inv.dat";
        if (File.Exists(playerPath)) {
            File.Delete(playerPath);
        }
        // NoAds is read before DeleteAll so the purchase survives the wipe. When it was 1,
        // AdsPurchased is written back as well.
        int noAds = PlayerPrefs.GetInt("NoAds");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("NoAds", noAds);
        if(PlayerPrefs.GetInt("NoAds") == 1)
        {
            PlayerPrefs.SetInt("AdsPurchased", 1);
        }
        AudioController.Instance.PlayMusic(false);
        adsManager.ShowBanner();
        SceneController.LoadLoadingScene("SimpleGameLevel");
    }

    void Quit()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        Application.Quit();
    }


    void ContinueClick()
    {
        SceneController.fromGame = false;
        AudioController.Instance.PlaySound(Clips.Button);
        AudioController.Instance.PlayMusic(false);
        adsManager.ShowBanner();
        SceneController.LoadLoadingScene("SimpleGameLevel");
    }
}
