/*
 * Static scene loading: LoadLoadingScene records the wanted level and the current scene's name,
 * then opens the Loading scene, which goes on to loadedLevelName.
 */
using UnityEngine.SceneManagement;

public static class SceneController
{
    public static bool fromGame;
    public static string loadedLevelName;
    public static string preSceneName;

    public static void LoadLoadingScene(string level)
    {
        loadedLevelName = level;
        preSceneName = ActiveSceneName();
        SceneManager.LoadScene("Loading");
    }

    public static void LoadMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    public static string ActiveSceneName()
    {
        return SceneManager.GetActiveScene().name;
    }
}
