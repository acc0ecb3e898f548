/*
 * On wake finds the scene's purchase handler and passes it this object's button; a no-ads request
 * starts the non-consumable purchase and then disables the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyPurchaseEventsFromLoading : MonoBehaviour
{
    public MyPurchaseEvents gameStore;


    private void Awake()
    {
        gameStore = FindObjectOfType<MyPurchaseEvents>();
        gameStore.ChangeParams(GetComponent<Button>());
    }
    public void BuyNoAds()
    {

        gameStore.BuyNonConsumable();
        GetComponent<Button>().interactable = false;
    }
    public void PurchaseComplete()
    {
        
    }
}
