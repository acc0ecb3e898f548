/*
 * Shows the secret-quest interact button when PlayerRaycaster raises OnSecretQuest and, on a
 * click, completes the secret quest if SecretQuest is saved as 1. The click listener is added in
 * Start on the first enable and in OnEnable on later ones, since the first OnEnable runs before
 * Start; OnDisable removes both subscriptions.
 */
using UnityEngine;

public class SecretQuest : MonoBehaviour
{
    private bool started;

    private void OnEnable()
    {
        PlayerRaycaster.OnSecretQuest += OnSecretQuest;
        if (started) UIElementsController.Instance._secretQuestButton.onClick.AddListener(SecretQuestClick);
    }

    private void Start()
    {
        started = true;
        UIElementsController.Instance._secretQuestButton.onClick.AddListener(SecretQuestClick);
    }

    private void SecretQuestClick()
    {
        // GlobusHelper saves SecretQuest 1 when the universe map is discovered.
        if (PlayerPrefs.GetInt("SecretQuest") == 1)
        {
            // Saving 2 makes later clicks show the map message, because only 1 counts.
            PlayerPrefs.SetInt("SecretQuest", 2);
            UIElementsController.Instance.ShowPopup("Secret quest complete!");
        }
        else
        {
            UIElementsController.Instance.ShowPopup("You need the universe map");
        }
    }

    private void OnSecretQuest()
    {
        UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._secretQuestButton);
        UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
    }

    private void OnDisable()
    {
        PlayerRaycaster.OnSecretQuest -= OnSecretQuest;
        UIElementsController.Instance._secretQuestButton.onClick.RemoveListener(SecretQuestClick);
    }
}
