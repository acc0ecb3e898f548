/*
 * Read-only settings from PlayerPrefs: NoAds only when saved as 1, while Sounds and Vibration stay
 * on unless a 0 is saved.
 */
using UnityEngine;

public static class Settings
{
    public static bool NoAds
    {
        get { return PlayerPrefs.GetInt("NoAds") == 1; }
    }

    public static bool Sounds
    {
        get { return !PlayerPrefs.HasKey("Sounds") || PlayerPrefs.GetInt("Sounds") != 0; }
    }

    public static bool Vibration
    {
        get { return !PlayerPrefs.HasKey("Vibration") || PlayerPrefs.GetInt("Vibration") != 0; }
    }
}
