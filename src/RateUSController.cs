/*
 * On wake finds the rate, later and close buttons and the rating panel by name, wires the buttons
 * and hides the panel, then uses the stored StartsCount and Rated values to decide whether to show
 * it on this launch.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateUSController : MonoBehaviour
{
    public string IOSAppID;

	//android
	public GameObject androidRateUsPanel;
	public string playStoreLink;
    public Button rateBtn, laterBtn, closeBtn;
    void Awake()
    {
        rateBtn = GameObject.Find("RateBtn").GetComponent<Button>();
        rateBtn.onClick.AddListener(OpenAndroidRateLink);

        laterBtn = GameObject.Find("LaterBtn").GetComponent <Button>();
        laterBtn.onClick.AddListener(CloseAndroidPopUp);

        closeBtn = GameObject.Find("CloseBtn").GetComponent<Button>();
        closeBtn.onClick.AddListener(CloseAndroidPopUp);

        androidRateUsPanel = GameObject.Find("RateUsAndroid");
        androidRateUsPanel.SetActive(false);
        playStoreLink = "market://details?id=" + Application.identifier;

        // The first three launches (counter 0, 1, 2) only raise the counter; from the fourth
        // launch on, the popup shows each time until Rated is 1.
        if (PlayerPrefs.GetInt("StartsCount") < 3)
        {
            PlayerPrefs.SetInt("StartsCount", PlayerPrefs.GetInt("StartsCount")+1);
            return;
        }
        
        if (PlayerPrefs.GetInt("Rated") != 1)
            {
                    ShowAndroidPopUp();
            }
        PlayerPrefs.SetInt("StartsCount", PlayerPrefs.GetInt("StartsCount") + 1);

    }
    void OpenAndroidRateLink()
    {
        Application.OpenURL(playStoreLink);
        // Once stored, this flag keeps the popup hidden on later launches.
        PlayerPrefs.SetInt("Rated", 1);
        CloseAndroidPopUp();

    }
	void ShowAndroidPopUp()
	{
		androidRateUsPanel.SetActive (true);
	}
    void CloseAndroidPopUp()
    {
        androidRateUsPanel.SetActive(false);
    }
}
