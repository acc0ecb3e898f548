/*
 * Finishes quest 3 while listening to QuestController.StartQuestEvent: when any quest starts, the
 * quest is completed if quest 3 is active and the BoltController on FirstGateLock is not locked.
 * Quitting the application during quest 3 also finishes it.
 */
using UnityEngine;

public class EscapeQuest : MonoBehaviour
{
    public GameObject cylinderLock;
    public Animation cylAnimation;
    // Start is called before the first frame update

    void Start()
    {
        // Found by name. StartQuest reads its BoltController, so Start has to run before the first
        // StartQuestEvent this object receives.
        cylinderLock =GameObject.Find("FirstGateLock");
       
        cylAnimation =  cylinderLock.GetComponent<Animation>();
    }

    private void OnEnable()
    {
        QuestController.StartQuestEvent += StartQuest;

    }
    private void OnDisable()
    {
        QuestController.StartQuestEvent -= StartQuest;
    }
    private void StartQuest()
    {
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 3 &&
            cylinderLock.GetComponent<BoltController>().boltLocked == false)
            {
            FinishQuest();
            
            return;
        }
    }
    
    public void FinishQuest()
    {
        // The quest 3 check is repeated here because FinishQuest is public and is also reached
        // from OnApplicationQuit.
        if (QuestController.Instance._activeQuest != null &&QuestController.Instance._activeQuest.questNumber == 3)
        {
            AdHintsController.Instance.DisableOutline();       
            QuestController.Instance.FinishQuest(true);

          
        }

    }
   private void OnApplicationQuit()
    {
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 3)
        {
            FinishQuest();
        }
    }
}
