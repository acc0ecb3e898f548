/*
 * Handles quest 7. When the quest starts, the first quest object is shown, outlined and made to
 * blink. Taking anything in hand during quest 7 removes that highlight. Entering this trigger
 * hides the glasses hint and finishes the quest.
 */
using UnityEngine;

public class TakeBlueCard : MonoBehaviour, IQuest
{
    public GameObject blueCardHint;
    

    void OnTriggerEnter(Collider other)
    {
        if (other.transform == PlayerController._playerTransform && QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 7)
        {
            FinishQuest();
        }
    }

    public void FinishQuest()
    {
        AdHintsController.Instance.DisableGlasses();
        QuestController.Instance.FinishQuest(true);
    }
    private void OnEnable()
    {
        PlayerController.TakeOnHands += CardHintDisabler;
        QuestController.StartQuestEvent += StartQuest;
    }
    private void OnDisable()
    {
        PlayerController.TakeOnHands -= CardHintDisabler;
        QuestController.StartQuestEvent -= StartQuest;
    }



    private void InitCard()
    {
        // The first entry of the active quest's object list is used as the hint object, so the
        // list needs at least one entry.
        blueCardHint = QuestController.Instance._activeQuest._questObjects._questObjects[0]._questObject;
        blueCardHint.SetActive(true);
    }
    private void StartQuest()
{
        // Runs for every StartQuestEvent, and acts only when quest 7 is the one that started.
        if (QuestController.Instance._activeQuest.questNumber == 7)
        {
            InitCard();
            // An outline width of 1 shows the highlight; the Animator blink is optional.
            blueCardHint.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 1f);
            if (blueCardHint.GetComponent<Animator>())
                blueCardHint.GetComponent<Animator>().SetBool("Blinked", true);
        }
    }

    private void CardHintDisabler()
    {
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 7)
        {
            // TakeOnHands names no item, so any pick-up during quest 7 turns the outline to 0 and
            // stops the blink.
            if (blueCardHint.GetComponent<Animator>())
                blueCardHint.GetComponent<Animator>().SetBool("Blinked", false);
            blueCardHint.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 0f);           
        }

    }
}
