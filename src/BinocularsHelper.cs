/*
 * Drives the binoculars view. When PlayerRaycaster signals binoculars, the interact button is
 * shown, and pressing it toggles a zoomed, fixed view aimed at BinocularsTarget. Opening hides the
 * joystick, narrows the camera to 10 degrees and locks look rotation. Closing restores the
 * 60-degree view, rotation and the joystick.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

public class BinocularsHelper : MonoBehaviour
{
    private Camera mainCamera;
    private GameObject binocularsView;
    private GameObject target;
    private GameObject inventory;
    private GameObject joystick;
    private FirstPersonController fpsController;
    
    public bool isOpen;
    // Start is called before the first frame update
    void Start()
    {
        // Objects are found by exact name and tag, so the scene must contain FPSController,
        // BinocularsTarget, Inventory and Joystick.
        fpsController = GameObject.Find("FPSController").GetComponent<FirstPersonController>();
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        target = GameObject.Find("BinocularsTarget");
        inventory = GameObject.Find("Inventory");
        joystick = GameObject.Find("Joystick");
        PlayerRaycaster.OnBinoculars += BinocularsOn;
        UIElementsController.Instance._binocularsButton.onClick.AddListener(BinocularsView);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void BinocularsOn()
    {
        UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._binocularsButton);
        UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
    }
    
    public void BinocularsView()
    {
        // isOpen flips on each press, so the same button both opens and closes the view.
        isOpen = !isOpen;
        if (isOpen)
        {
            UIElementsController.Instance.ShowBinocularsView(true);
            joystick.SetActive(false);
            mainCamera.fieldOfView = 10;
            fpsController.CanRotate = false;
            // The camera is aimed once on opening, and with CanRotate off the view then stays
            // fixed.
            mainCamera.transform.LookAt(target.transform);
            UIElementsController.Instance.InteractableOn(UIElementsController.Instance._binocularsButton);
        }
        else
        {
            fpsController.CanRotate = true;
            UIElementsController.Instance.ShowBinocularsView(false);
            mainCamera.fieldOfView = 60;
            joystick.SetActive(true);
            UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
        }
    }

    /// <summary>
    /// Removes both handlers that Start added.
    /// </summary>
    private void OnDisable()
    {
        PlayerRaycaster.OnBinoculars -= BinocularsOn;
        UIElementsController.Instance._binocularsButton.onClick.RemoveListener(BinocularsView);
    }
}
