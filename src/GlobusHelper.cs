/*
 * Shows the globe interaction button when the player's raycaster reports a globe. A click stores
 * SecretQuest = 1 in PlayerPrefs and shows a popup.
 */
using UnityEngine;

public class GlobusHelper : MonoBehaviour
{
    private bool started;

    private void OnEnable()
    {
        PlayerRaycaster.OnGlobus += OnGlobus;
        // The first OnEnable comes before Start, so the listener is added here only on later
        // re-enables, after OnDisable has removed it. This keeps a single listener attached.
        if (started) UIElementsController.Instance._globusButton.onClick.AddListener(GlobusClick);
    }

    private void Start()
    {
        started = true;
        UIElementsController.Instance._globusButton.onClick.AddListener(GlobusClick);
    }

    private void GlobusClick()
    {
        PlayerPrefs.SetInt("SecretQuest", 1);
        UIElementsController.Instance.ShowPopup("Universe map discovered!");
        Debug.Log("SecretQuestCompleted");
    }

    private void OnGlobus()
    {
        UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._globusButton);
        UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
    }

    private void OnDisable()
    {
        PlayerRaycaster.OnGlobus -= OnGlobus;
        UIElementsController.Instance._globusButton.onClick.RemoveListener(GlobusClick);
    }
}
