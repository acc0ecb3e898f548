/*
 * Runs the vendor shop UI, where items are bought with apples held in the inventory, plus rewarded
 * ads and a real-money purchase for more apples. Start wires every button. The arrow buttons move
 * a horizontally scrolled Content strip in 1000-unit steps and keep _currentItemNumber as the
 * shared index into Constants.ItemsPrice and Constants.ItemNames. Buy checks the apple slot and
 * adds the chosen item through CreateObject. It then takes the price off the slot count, destroys
 * that many apple objects and refreshes the apple UI slot. Get3Apples, hooked to the AdsManager
 * rewarded event, pays out only when the ad was requested from the shop.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start, so BuyForRealMoney relies on Start having run and on a MyPurchaseEvents
    /// object existing in the scene.
    /// </summary>
    private MyPurchaseEvents myPurchase;
    public Button ShopButton;
    public GameObject ShopPanel;
    public Button CloseButton;
    public Button BuyButton;
    public Button LeftArrowButton;
    public Button RightArrowButton;
    public TextMeshProUGUI PriceText;
    public RectTransform Content;
    
    public GameObject MessagePanel;
    public Text MessageText;

    public Button AdsButton;
    public Button AdsButtonFromMsg;
    
    /// <summary>
    /// Index of the item shown in the strip. It picks the price, the prefab name and which
    /// inventory list Buy fills. It starts at 0 and is kept in range by ScrollLeft and ScrollRight.
    /// </summary>
    private int _currentItemNumber;

    /// <summary>
    /// Last object made by CreateObject. Buy reads it right after AddToInv to put that same object
    /// into the matching typed list.
    /// </summary>
    private InventoryItem item;
    public GameObject appleShopPanel;
    public Button AppleShopBtn;
    public Button AppleBuyBtn;
    
    /// <summary>
    /// Subscriptions are made here rather than in Start, so they are live even in scenes where
    /// Start returns early.
    /// </summary>
    private void OnEnable()
    {
        AdsManager.OnRewardedCompleted += Get3Apples;
        PlayerRaycaster.OnSeller += OnSeller;
    }

    private void OnDisable()
    {
        AdsManager.OnRewardedCompleted -= Get3Apples;
        PlayerRaycaster.OnSeller -= OnSeller;
    }

    private void OnSeller()
    {
        UIElementsController.Instance.FindAndEnableCurrentInteractBtn(UIElementsController.Instance._shopButton);
        UIElementsController.Instance.EnableInteractableOnEnabledInteractButton();
    }

    private void Start()
    {
        // In Level_2 no button listeners are registered and myPurchase stays unassigned.
        if (SceneController.ActiveSceneName() == "Level_2") return;
        
        myPurchase = FindObjectOfType<MyPurchaseEvents>();
        ShopButton.onClick.AddListener(ShopButtonClick);
        ShopButton.gameObject.SetActive(false);
        CloseButton.onClick.AddListener(ClosePanel);
        BuyButton.onClick.AddListener(Buy);
        LeftArrowButton.onClick.AddListener(ScrollLeft);
        RightArrowButton.onClick.AddListener(ScrollRight);
        
        AdsButton.onClick.AddListener(AdsButtonClick);
        AdsButtonFromMsg.onClick.AddListener(AdsButtonClick);
        
        AppleShopBtn.onClick.AddListener(OpenAppleShop);
        AppleBuyBtn.onClick.AddListener(BuyApples);

        _currentItemNumber = 0;
    }

    private void Update()
    {
        
    }

    public void BuyApples()
    {
        BuyForRealMoney();
    }

    private void BuyForRealMoney()
    {
        myPurchase.BuyConsumable();
    }



    private void ShopButtonClick()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        ShopPanel.SetActive(true);
        // The index is not reset on open, so the price shown is for whichever item was selected
        // when the panel was last closed.
        PriceText.text = Constants.ItemsPrice[_currentItemNumber].ToString();
        // On the first opening the VendorTask flag is saved as 1 and the task hint text is
        // cleared. Later openings skip this.
        if (PlayerPrefs.GetInt("VendorTask") != 1)
        {
            PlayerPrefs.SetInt("VendorTask", 1);
            UIElementsController.Instance._vendorTaskText.text = string.Empty;
        }
    }

    private void OpenAppleShop()
    {
        appleShopPanel.gameObject.SetActive(true);
    }
    
    private void ClosePanel()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        ShopPanel.SetActive(false);
    }

    private void Buy()
    {
        AudioController.Instance.PlaySound(Clips.Button);
        // Apples are counted through the slot named Apple. If there is no such slot, the same
        // message is shown as for too few apples.
        Slot appleSlot = Inventory._inventory._slotData._slots.Find(t => t._name == "Apple");
        if (appleSlot != null)
        {
            // Example: with 2 apples and a price of 3, the message is shown and nothing is bought.
            if (appleSlot.CollectableNumber < Constants.ItemsPrice[_currentItemNumber])
            {
                ShowMessagePanel("Not enough apples!");
                return;
            }

            // Index 0 goes to Batteries, 2 to StickyBullets, 3 to SoundTraps, and 1 only to the
            // general inventory. With Settings.NoAds the per-type InventoryLimit is not checked.
            // Otherwise a full list stops the purchase before any apples are taken.
            if (_currentItemNumber == 0)
            {
                if (Settings.NoAds)
                {
                    if (!Inventory._inventory.AddToInv(CreateObject())) return;
                    Inventory._inventory.Batteries.Add(item);
                }
                else if (Inventory._inventory.Batteries.Count < Constants.InventoryLimit)
                {
                    if (!Inventory._inventory.AddToInv(CreateObject())) return;
                    Inventory._inventory.Batteries.Add(item);
                }
                else
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return;
                }
            }
            
            if (_currentItemNumber == 2)
            {
                if (Settings.NoAds)
                {
                    if (!Inventory._inventory.AddToInv(CreateObject())) return;
                    Inventory._inventory.StickyBullets.Add(item);
                }
                else if (Inventory._inventory.StickyBullets.Count < Constants.InventoryLimit)
                {
                    if (!Inventory._inventory.AddToInv(CreateObject())) return;
                    Inventory._inventory.StickyBullets.Add(item);
                }
                else
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return;
                }
            }
            
            if (_currentItemNumber == 3)
            {
                if (Settings.NoAds)
                {
                    if (!Inventory._inventory.AddToInv(CreateObject())) return;
                    Inventory._inventory.SoundTraps.Add(item);
                }
                else if (Inventory._inventory.SoundTraps.Count < Constants.InventoryLimit)
                {
                    if (!Inventory._inventory.AddToInv(CreateObject())) return;
                    Inventory._inventory.SoundTraps.Add(item);
                }
                else
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return;
                }
            }
            
            if (_currentItemNumber == 1)
            {
                if (!Inventory._inventory.AddToInv(CreateObject()))
                    return;
            }

            // Charging happens only after the item was added, so a failed AddToInv returns earlier
            // and costs nothing.
            appleSlot.CollectableNumber -= Constants.ItemsPrice[_currentItemNumber];
            Inventory._inventory._slotData._slots.Find(t => t._name == "Apple").CollectableNumber = appleSlot.CollectableNumber;
            
            // Removes the price's worth of apple objects from the end of the list. Example: with 5
            // apples and a price of 3, firstSpentApple is 2, so indices 4, 3 and 2 are destroyed
            // and removed.
            int firstSpentApple = Inventory._inventory.Apples.Count - Constants.ItemsPrice[_currentItemNumber];
            for (int i = Inventory._inventory.Apples.Count - 1; i >= firstSpentApple; i--)
            {
                Debug.Log("shop" + i);
                Destroy(Inventory._inventory.Apples[i].gameObject);
                Inventory._inventory.Apples.RemoveAt(i);
            }

            // At zero, the apple UI slot's count text is cleared and the slot is removed from the
            // inventory view. Otherwise it shows the new count.
            if (appleSlot.CollectableNumber == 0)
            {
                Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Apple").CollectableText.text = string.Empty;
                Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Apple").DelFromInventory(false);
            }
            else
            {
                Inventory._inventory._uiSlots.FindAll(t => t._uiSlotItem != null).Find(t => t._uiSlotItem._name == "Apple").CollectableText.text = appleSlot.CollectableNumber.ToString();
            }

            UIElementsController.Instance.ShowPopup("Item purchased");
        }
        else
        {
            ShowMessagePanel("Not enough apples!");
        }
    }

    private void ShowMessagePanel(string message)
    {
        MessagePanel.SetActive(true);
        MessageText.text = message;
    }

    private InventoryItem CreateObject()
    {
        // Loads the prefab from Resources/InventoryItems by the name for the current index,
        // parents it to the player, centres it and hides it. It also stores the object in the item
        // field.
        item = Instantiate(Resources.Load<InventoryItem>("InventoryItems/" + Constants.ItemNames[_currentItemNumber]), 
            PlayerController._playerTransform);
        item.transform.localPosition = Vector3.zero;
        item.gameObject.SetActive(false);
        return item;
    }

    private void ScrollLeft()
    {
        // Index 0 is the first item, so the strip does not move further left.
        if (_currentItemNumber == 0)
        {
            return;
        }
        
        _currentItemNumber--;
        // Each item takes 1000 units of width, so shifting the strip 1000 to the right shows the
        // previous one.
        Content.anchoredPosition = new Vector2(Content.anchoredPosition.x + 1000f, Content.anchoredPosition.y);
        PriceText.text = Constants.ItemsPrice[_currentItemNumber].ToString();
    }

    private void ScrollRight()
    {
        // The upper bound comes from the Content width: a width of 3000 stops scrolling at index
        // 3.
        if (_currentItemNumber == (int) (Content.sizeDelta.x / 1000f))
        {
            return;
        }
        
        _currentItemNumber++;
        Content.anchoredPosition = new Vector2(Content.anchoredPosition.x - 1000f, Content.anchoredPosition.y);
        PriceText.text = Constants.ItemsPrice[_currentItemNumber].ToString();
    }
    
    private void AdsButtonClick()
    {
        // Tags this ad so that Get3Apples, which hears every rewarded completion, knows the reward
        // belongs to the shop.
        AdsManager.rewardedState = RewardedState.Shop;
        UIElementsController.Instance.adsManager.ShowRewarded();
    }
    
    private void Get3Apples()
    {
        // Ads started elsewhere set a different state and give no apples here.
        if (AdsManager.rewardedState != RewardedState.Shop) return;
        
        // Adds up to three apples one at a time. With NoAds, the first failed AddToInv shows a
        // popup and stops. Otherwise, reaching InventoryLimit shows the popup but the loop goes
        // on, so the popup can repeat. Example: 18 apples with a limit of 20 gives 2 apples and
        // one popup.
        for (int i = 0; i < 3; i++)
        {
            if (Settings.NoAds)
            {
                InventoryItem apple = Instantiate(Resources.Load<InventoryItem>("InventoryItems/Apple"), PlayerController._playerTransform);
                apple.transform.localPosition = Vector3.zero;
                apple.gameObject.SetActive(false);
                if(Inventory._inventory.AddToInv(apple))
                    Inventory._inventory.Apples.Add(apple);
                else
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return;
                }
            }
            else if (Inventory._inventory.Apples.Count < Constants.InventoryLimit)
            {
                InventoryItem apple = Instantiate(Resources.Load<InventoryItem>("InventoryItems/Apple"), PlayerController._playerTransform);
                apple.transform.localPosition = Vector3.zero;
                apple.gameObject.SetActive(false);
                if(Inventory._inventory.AddToInv(apple))
                    Inventory._inventory.Apples.Add(apple);
                else
                {
                    UIElementsController.Instance.ShowPopup("Inventory is full");
                    return;
                }
            }
            else
            {
                UIElementsController.Instance.ShowPopup("Inventory is full");
            }
        }
    }
}
