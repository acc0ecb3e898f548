/*
 * Finishes quest 0 on PlayerController.LockClick when the object the raycaster currently targets
 * is the parent of one of the active quest's objects. The check runs against
 * PlayerRaycaster._findedItem as it stands at the click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GateQuest : MonoBehaviour, IQuest
{
    private void Awake()
    {
    }
    private void OnEnable()
    {
        PlayerController.LockClick += FinishQuest;

    }
    private void OnDisable()
    {
        PlayerController.LockClick -= FinishQuest;
    }
    public void FinishQuest()
    {
        // Gathers only the entries whose quest object passes Unity's null check; empty or
        // destroyed entries are left out.
        List<GameObject> list = new List<GameObject>();
        if (QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 0)
        {
            for (int i = 0; i < QuestController.Instance._activeQuest._questObjects._questObjects.Count; i++)
            {
                if (QuestController.Instance._activeQuest._questObjects._questObjects[i]._questObject)
                {
                    list.Add(QuestController.Instance._activeQuest._questObjects._questObjects[i]._questObject);
                    Debug.Log(list[list.Count - 1]);
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                Debug.Log(PlayerRaycaster._findedItem + "; " + list[i]);

                // Compares against the parent, so a quest object counts when it is a child of the
                // clicked target. The return after the first match means FinishQuest is called at
                // most once per click.
                if (PlayerRaycaster._findedItem == list[i].transform.parent.gameObject && QuestController.Instance._activeQuest.questNumber == 0)
                {
                    Debug.Log("Quest Finished");

                    QuestController.Instance.FinishQuest(true);
                    return;
                }
            }

        }

    }
}
