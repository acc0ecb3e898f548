/*
 * Handles quest 1 and the entry into the next quest. When quest 1 starts, the box is taken from
 * the quest's first object, shown, outlined and made to blink. Taking anything in hand during
 * quest 1 removes that highlight. Entering this trigger starts the quest at index 2 of _questList
 * when no quest is active or the active quest number is 1 or lower.
 */
using UnityEngine;

public class FenceQuest : MonoBehaviour, IQuest
{
    public GameObject boxWithHint;

    private void Start()
    {
        // Found by name here, then replaced in InitBox by the active quest's first quest object.
        boxWithHint = GameObject.Find("BoxWithHint");
    }
    private void StartQuest()
    {
        // StartQuest runs on every StartQuestEvent; only quest 1 shows the hint.
        if (QuestController.Instance._activeQuest.questNumber == 1)
        {
            InitBox();

            // An outline width of 1 shows the highlight and BoxHintDisabler sets it back to 0; the
            // Animator is optional and only toggled when present.
            boxWithHint.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 1f);
            if (boxWithHint.GetComponent<Animator>())
                boxWithHint.GetComponent<Animator>().SetBool("Blinked", true);
        }
        
    }
    private void InitBox()
    {
        // The first entry of the active quest's object list is used as the box, so that list needs
        // at least one entry.
        boxWithHint = QuestController.Instance._activeQuest._questObjects._questObjects[0]._questObject;
        boxWithHint.SetActive(true);
    }
    private void OnEnable()
    {
        PlayerController.TakeOnHands += BoxHintDisabler;
        QuestController.StartQuestEvent += StartQuest;

    }
    private void OnDisable()
    {
        PlayerController.TakeOnHands -= BoxHintDisabler;
        QuestController.StartQuestEvent -= StartQuest;

    }

    /// <summary>
    /// TakeOnHands carries no item, so any pick-up during quest 1 clears the box highlight.
    /// </summary>
    private void BoxHintDisabler()
    {
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 1)
        {
            if (boxWithHint.GetComponent<Animator>())
                boxWithHint.GetComponent<Animator>().SetBool("Blinked",false);
            boxWithHint.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 0f);
        }

    }
    private void Update()
    {
      
    }
    public void FinishQuest()
    {
        QuestController.Instance.FinishQuest(true);


    }
    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject == PlayerController._playerController.gameObject)
        {
            if(QuestController.Instance._activeQuest != null)
            {
                // For example, an active quest numbered 0 or 1 starts the next quest, while 2 or
                // higher leaves it unchanged.
                if (QuestController.Instance._activeQuest.questNumber <= 1)
                {
                    QuestController.Instance.StartQuest(QuestController.Instance._questList[2], true);
                }
            }    
           else
            {
                QuestController.Instance.StartQuest(QuestController.Instance._questList[2], true);
            }
              
           
        }
    }
    
}
