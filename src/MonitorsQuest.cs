/*
 * Finishes quest 6 when the player's transform enters this object's trigger, by calling
 * QuestController.FinishQuest(true).
 */
using UnityEngine;

public class MonitorsQuest : MonoBehaviour, IQuest
{
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform == PlayerController._playerTransform && QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 6)
        {
            FinishQuest();
        }
    }

    public void FinishQuest()
    {
        QuestController.Instance.FinishQuest(true);
    }
}
