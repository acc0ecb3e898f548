/*
 * Sets up Unity IAP with a non-consumable no-ads product and a consumable apple pack, keeping one
 * instance across scenes. Buy calls start a purchase only after OnInitialized has handed over the
 * store controller; before that, or for an unknown product, they just make the registered no-ads
 * button interactable again. The store answers through ProcessPurchase, which saves the no-ads
 * flags and hides the banner or adds apples to the inventory, and through OnPurchaseFailed, which
 * also re-enables the button that ChangeParams registered.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// In-app purchases: no-ads and apple packs. Rewards are given only when the store reports a
/// completed purchase (ProcessPurchase).
/// </summary>
public class MyPurchaseEvents : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// The first instance; any later copy destroys its whole GameObject in Awake.
    /// </summary>
    private static MyPurchaseEvents instance;

    public string noAdsProductId = "no_ads";
    public string applesProductId = "apples_pack";

    private IStoreController storeController;
    private Button noAdsButton;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        // Product ids are read here, so changing noAdsProductId or applesProductId after Awake
        // registers nothing new with the store.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(noAdsProductId, ProductType.NonConsumable);
        builder.AddProduct(applesProductId, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Only the last button given is kept; null makes EnableButton do nothing.
    /// </summary>
    public void ChangeParams(Button button)
    {
        noAdsButton = button;
    }

    public void BuyNonConsumable()
    {
        BuyProductID(noAdsProductId);
    }

    public void BuyConsumable()
    {
        BuyProductID(applesProductId);
    }

    private void BuyProductID(string productId)
    {
        // storeController stays null until OnInitialized, also after OnInitializeFailed, so
        // purchases asked for before or without initialisation end here.
        if (storeController == null || storeController.products.WithID(productId) == null)
        {
            Debug.Log("BuyProductID: store not ready or product not found: " + productId);
            EnableButton();
            return;
        }
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed: " + error);
    }

    /// <summary>
    /// Returning Complete tells the store the purchase is handled, so it is not delivered again; an
    /// id matching neither product is completed with no reward.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        if (id == noAdsProductId)
        {
            // NoAds is the key Settings.NoAds reads; AdsPurchased is saved alongside it.
            PlayerPrefs.SetInt("NoAds", 1);
            PlayerPrefs.SetInt("AdsPurchased", 1);
            if (AdsManager.Instance)
            {
                AdsManager.Instance.HideBanner();
            }
        }
        else if (id == applesProductId)
        {
            AddApples();
        }
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
        EnableButton();
    }

    private void EnableButton()
    {
        if (noAdsButton)
        {
            noAdsButton.interactable = true;
        }
    }

    // As the shop's rewarded apples: each goes into the inventory until it is full (AddToInv says so).
    private void AddApples()
    {
        // With no inventory in the scene the pack gives nothing, yet ProcessPurchase still
        // completes the purchase.
        if (!Inventory._inventory) return;

        for (int i = 0; i < Constants.ApplesPack; i++)
        {
            // Each apple is a disabled copy of the Resources prefab, placed at the player's
            // position as a child of the player.
            InventoryItem apple = Instantiate(Resources.Load<InventoryItem>("InventoryItems/Apple"), PlayerController._playerTransform);
            apple.transform.localPosition = Vector3.zero;
            apple.gameObject.SetActive(false);
            // On the first refusal this apple is destroyed and the rest are never made, so with
            // room for 3 only 3 of the 10 are kept.
            if (!Inventory._inventory.AddToInv(apple))
            {
                Destroy(apple.gameObject);
                return;
            }
            Inventory._inventory.Apples.Add(apple);
        }
    }
}
