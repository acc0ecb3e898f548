/*
 * Holds a reference to the settings panel, set in the inspector.
 */
using UnityEngine;

public class SettingsController : MonoBehaviour
{
    public GameObject SettingsPanel;
}
