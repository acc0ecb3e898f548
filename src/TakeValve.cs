/*
 * Handles quest 9. When the quest starts, its first quest object is shown, outlined and made to
 * blink. Taking anything in hand during quest 9 clears that highlight. Entering this trigger hides
 * the glasses hint and finishes the quest.
 */
using UnityEngine;

public class TakeValve : MonoBehaviour
{
    public GameObject valveHintObj;
    void OnTriggerEnter(Collider other)
    {
        if (other.transform == PlayerController._playerTransform && QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 9)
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
        // Replaced by the active quest's first quest object on each start of quest 9; the object
        // list must hold at least one entry.
        valveHintObj = QuestController.Instance._activeQuest._questObjects._questObjects[0]._questObject;
        valveHintObj.SetActive(true);
    }

    private void StartQuest()
    {
        // Runs on every StartQuestEvent but acts only for quest 9.
        if (QuestController.Instance._activeQuest.questNumber == 9)
        {
            InitCard();
            // Outline width 1 highlights the object until CardHintDisabler resets it to 0; the
            // Animator blink is optional.
            valveHintObj.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 1f);
            if (valveHintObj.GetComponent<Animator>())
                valveHintObj.GetComponent<Animator>().SetBool("Blinked", true);
        }
    }
    private void CardHintDisabler()
    {
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 9)
        {
            // TakeOnHands carries no item, so any pick-up during quest 9 stops the blink and
            // removes the outline.
            if (valveHintObj.GetComponent<Animator>())
                valveHintObj.GetComponent<Animator>().SetBool("Blinked", false);
            valveHintObj.GetComponent<MeshRenderer>().material.SetFloat("_OutlineWidth", 0f);
        }

    }
}
