/*
 * Keeps a static flag for whether the player's collider is inside this trigger, cleared on exit or
 * when the object is disabled; with several triggers, leaving any one clears it.
 */
using UnityEngine;

public class OnYardDetection : MonoBehaviour
{
    public static bool onYard;

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform == PlayerController._playerTransform)
        {
            onYard = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.transform == PlayerController._playerTransform)
        {
            onYard = false;
        }
    }

    private void OnDisable()
    {
        onYard = false;
    }
}
