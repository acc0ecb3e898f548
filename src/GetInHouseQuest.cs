using UnityEngine;

public class GetInHouseQuest : MonoBehaviour, IQuest
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform == PlayerController._playerTransform && QuestController.Instance._activeQuest != null && QuestController.Instance._activeQuest.questNumber == 5)
        {
            FinishQuest();
        }
    }

    public void FinishQuest()
    {
        AdHintsController.Instance.DisableGlasses();
          QuestController.Instance.FinishQuest(true);

    }
}
