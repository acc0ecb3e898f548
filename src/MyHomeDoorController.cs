/*
 * Shows the home-door interact button when the raycaster reports the home door during quest 4, and
 * hides it when the ray leaves its target. Pressing the button ends the chapter: it sends an
 * analytics event, finishes the quest with false and sets chapterComplete. It then sends the cop
 * and the enemy to wait on their points.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyHomeDoorController : MonoBehaviour
{
   private Button myDoorButton;


    private void Start()
    {
        // The click listener is added once, and the button starts out non-interactable.
        myDoorButton = UIElementsController.Instance._myHomeDoor;
        myDoorButton.onClick.AddListener(InteractWithMyDoor);
        UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
    }

    private void OnEnable()
    {

        PlayerRaycaster.OnMyHomeDoor += MyDoorButtonActivation;
        PlayerRaycaster.OffTarget += MyDoorButtonDisactivation;
    }

    private void OnDisable()
    {
        PlayerRaycaster.OnMyHomeDoor -= MyDoorButtonActivation;
        PlayerRaycaster.OffTarget -= MyDoorButtonDisactivation;
    }

    void MyDoorButtonActivation()
    {
        if (QuestController.Instance._activeQuest != null)
        {
            if (QuestController.Instance._activeQuest.questNumber == 4)
            { 
                // Only while quest 4 is active does looking at the door enable the button.
                UIElementsController.Instance.FindAndEnableCurrentInteractBtn(myDoorButton);
                UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
            }
       }     
    }

   void InteractWithMyDoor()
   {
        FinishFirstChapter(); // NOTE Analytics
        AdHintsController.Instance.DisableOutline();
        QuestController.Instance.FinishQuest(false);
        UIElementsController.Instance.DisableInteractableOnEnabledInteractButton();
        PlayerController._playerController.chapterComplete = true;
        CopController.copController.StartCorWaitOnPoint();
        EnemyController._enemyController.StartWaitOnPoint();

   }

    private void FinishFirstChapter()
    {

        // The value is 1 only when StartsCount is exactly 1, and 0 otherwise.
        int isFirstLaunch = PlayerPrefs.GetInt("StartsCount") == 1 ? 1 : 0;

        Dictionary<string, string> eventValueClear = new Dictionary<string, string>();
        // The event name combines the app version, the fs flag and the saved chapter, for example
        // "<version>-fs1-chapter_finish-ch1"; the same name is the dictionary's only key, with an
        // empty value.
        eventValueClear.Add($"{Application.version}-fs{isFirstLaunch}-chapter_finish-ch{PlayerPrefs.GetInt("currentChapter")}", "");//analytics

        AppsFlyer.trackRichEvent($"{Application.version}-fs{isFirstLaunch}-chapter_finish-ch{PlayerPrefs.GetInt("currentChapter")}", eventValueClear);
    }


    void MyDoorButtonDisactivation()
   {
        // Runs on every OffTarget, which the raycaster raises each frame nothing recognised is
        // under the ray.
        UIElementsController.Instance.DisableInteractableOnEnabledInteractButton(UIElementsController.Instance._myHomeDoor);

    }
}
