/*
 * Turns a watched rewarded ad into a quest hint. ShowHintFromButton marks the reward as a hint and
 * shows the ad. When AdsManager reports completion, ShowNextHint picks an object for the active
 * quest number and sets its Animator "Blinked" flag. The last shown object is kept in currentObj,
 * so DisableOutline can clear the blink when PlayerController.TakeOnHands signals a pick-up.
 */
using UnityEngine;

public class AdHintsController : MonoBehaviour
{
    public static AdHintsController Instance { get; private set; }

    public GameObject Box;
    public GameObject Grate;
    public GameObject BoltLock;
    public GameObject HomeDoors;
    public GameObject Glass6Quest;
    public GameObject Glass6Border;
    public GameObject[] Glasses5Quest; 
    public GameObject MedLock;
    public GameObject SilverLock;
    public GameObject GoldLock;
    public Doors ElectricDoor;
    public GameObject Shocker;
    public GameObject MedKey;
    public GameObject SilverKey;
    public GameObject GoldKey;
    public GameObject Phone;
    public GameObject CodeLock;
    public bool CodeWatched;

    private GameObject currentObj;

    /// <summary>
    /// Keeps the first instance; later copies destroy themselves without replacing Instance.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnEnable()
    {
        PlayerController.TakeOnHands += DisableOutline;
        AdsManager.OnRewardedCompleted += ShowNextHint;
    }
    
    private void OnDisable()
    {
        PlayerController.TakeOnHands -= DisableOutline;
        AdsManager.OnRewardedCompleted -= ShowNextHint;
    }

    public void ShowHintFromButton()
    {
        // Must be set before the ad is shown, because ShowNextHint ignores completions raised for
        // any other rewarded purpose.
        AdsManager.rewardedState = RewardedState.Hint;
        UIElementsController.Instance.adsManager.ShowRewarded();
    }

    public void ShowNextHint()
    {
        if (AdsManager.rewardedState != RewardedState.Hint) return;
        
        // Quest numbers outside 0 to 7 show nothing, even though the ad was watched.
        switch (QuestController.Instance._activeQuest.questNumber)
        {
            case 0: ShowItem(Box); break;
            case 1: ShowItem(Box); break;
            case 2: ShowItem(Grate); break;
            case 3: ShowItem(BoltLock); break;
            case 4: ShowItem(HomeDoors); break;
            case 5: ShowItems(Glasses5Quest); break;
            case 6: ChooseItemToShow(); break;
            case 7: ChooseItemToShow7(); break;
        }
    }

    /// <summary>
    /// The rules run in order and the first match wins, so earlier rules take priority. Inventory
    /// checks look for a filled slot whose item _name matches. Example: with SilverKey in the
    /// inventory and SilverLock's parent active, the shocker and gold rules fail and SilverLock
    /// blinks. If no rule matches, nothing is shown.
    /// </summary>
    private void ChooseItemToShow()
    {
        if (ElectricDoor.boltLocked && !GoldLock.transform.parent.gameObject.activeSelf)
        {
            if (Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Exists(t => t._uiSlotItem._name == "Shocker"))
            {
                UIElementsController.Instance.ShowPopup("Use shocker to open electric lock.");
                return;
            }
            ShowItem(Shocker);
            return;
        }
        if (Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Exists(t => t._uiSlotItem._name == "GoldKey") && GoldLock.transform.parent.gameObject.activeSelf)
        {
            ShowItem(GoldLock);
            return;
        }
        if (GoldLock.transform.parent.gameObject.activeSelf && !SilverLock.transform.parent.gameObject.activeSelf)
        {
            ShowItem(GoldKey);
            return;
        }
        if (Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Exists(t => t._uiSlotItem._name == "SilverKey") && SilverLock.transform.parent.gameObject.activeSelf)
        {
            ShowItem(SilverLock);
            return;
        }
        if (!MedLock.transform.parent.gameObject.activeSelf && SilverLock.transform.parent.gameObject.activeSelf)
        {
            ShowItem(SilverKey);
            return;
        }
        if (Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Exists(t => t._uiSlotItem._name == "MedKey") && MedLock.transform.parent.gameObject.activeSelf)
        {
            ShowItem(MedLock);
            return;
        }
        if (MedLock.activeSelf && !Glass6Quest.GetComponent<Collider>().enabled)
        {
            ShowItem(MedKey);
            return;
        }

        // This only tests that Glass6Quest has a Collider component, not whether that collider is
        // enabled.
        if (Glass6Quest.GetComponent<Collider>())
        {
            ShowItem(Glass6Border);
            return;
        }
    }
    
    private void ChooseItemToShow7()
    {
        if (CodeWatched) ShowItem(CodeLock);
        else ShowItem(Phone);
    }

    private void ShowItem(GameObject obj)
    {
        obj.GetComponent<Animator>().SetBool("Blinked", true);
        // Only ShowItem records currentObj. ShowItems does not, so the quest 5 glasses are cleared
        // through DisableGlasses.
        currentObj = obj;
    }
    
    private void ShowItems(GameObject[] obj)
    {
        foreach (var item in obj)
        {
            item.GetComponent<Animator>().SetBool("Blinked", true);
        }
    }

    public void DisableGlasses()
    {
        foreach (var glass in Glasses5Quest)
        {
            glass.GetComponent<Animator>().SetBool("Blinked", false);
        }
    }
    
    public void DisableGlass()
    {
        Glass6Border.GetComponent<Animator>().SetBool("Blinked", false);
    }

    public void DisableOutline()
    {
        if (QuestController.Instance._activeQuest == null) return;
        // For quests 2 to 4 the blink is cleared on any pick-up, whatever is in hand. For other
        // quests it is cleared only when the held object is currentObj, and then through the child
        // Animator.
        if (QuestController.Instance._activeQuest.questNumber == 2 ||
            QuestController.Instance._activeQuest.questNumber == 3 ||
            QuestController.Instance._activeQuest.questNumber == 4)
        {
            currentObj?.GetComponent<Animator>().SetBool("Blinked", false);
            return;
        }

        if (PlayerController._objInHands == currentObj)
        {
            currentObj?.GetComponentInChildren<Animator>().SetBool("Blinked", false);
        }
    }
}
