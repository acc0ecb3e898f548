/*
 * Handles quest 8. When the quest starts, its first quest object is shown, outlined and set
 * blinking. Any take-in-hand during quest 8 removes that highlight. Entering this trigger hides
 * the glasses hint and finishes the quest.
 */
using UnityEngine;

public class TakeGreenCard : MonoBehaviour
{
    public GameObject greenCardHint;
    void OnTriggerEnter(Collider other)
    {
        if (other.transform == PlayerController._playerTransform && QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 8)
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
        // The hint is the active quest's first quest object, so its object list must not be empty.
        greenCardHint = QuestController.Instance._activeQuest._questObjects._questObjects[0]._questObject;
        greenCardHint.SetActive(true);
    }

    private void StartQuest()
    {
        // Every StartQuestEvent arrives here; only the start of quest 8 shows the hint.
        if (QuestController.Instance._activeQuest.questNumber == 8)
        {
            InitCard();
            // Width 1 shows the outline, and CardHintDisabler sets it back to 0; the blink is set
            // only when an Animator exists.
            greenCardHint.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 1f);
            if (greenCardHint.GetComponent<Animator>())
                greenCardHint.GetComponent<Animator>().SetBool("Blinked", true);
        }
    }
    private void CardHintDisabler()
    {
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 8)
        {
            // Any pick-up during quest 8 clears the highlight, whichever item was taken.
            if (greenCardHint.GetComponent<Animator>())
                greenCardHint.GetComponent<Animator>().SetBool("Blinked", false);
            greenCardHint.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 0f);   
        }

    }
}
