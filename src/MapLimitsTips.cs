/*
 * Shows a turn-back popup whenever the player enters this boundary trigger.
 */
using UnityEngine;

public class MapLimitsTips : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player")) {
            UIElementsController.Instance.ShowPopup("I have to go the other way!!!");
        }
    }
}
