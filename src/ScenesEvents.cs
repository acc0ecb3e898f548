/*
 * Subscribes a scene-unloaded handler while this component is enabled and removes it on disable,
 * so the subscription never outlives the component.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScenesEvents : MonoBehaviour
{
    void OnEnable()
    {
        SceneManager.sceneUnloaded += DisableCop;
    }

    void OnDisable()
    {
        SceneManager.sceneUnloaded -= DisableCop;
    }

    void DisableCop(Scene current)
    {
        
    }
}
