// The example host: registers the scene builders, loads a scene and runs it, printing the game's log.
// Usage: dotnet run -- [scene name, default MainMenu] [seconds, default 5]
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        MenuScenes.Register();
        LevelScene.Register();

        string scene = args.Length > 0 ? args[0] : "MainMenu";
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 5f;

        EngineHost.Echo = true;
        Console.WriteLine("Loading scene " + scene + " for " + seconds + " s");
        // Loading started directly (not through SceneController.LoadLoadingScene) goes on to the first level.
        if (scene == "Loading" && SceneController.loadedLevelName == null)
            SceneController.loadedLevelName = "SimpleGameLevel";
        EngineHost.LoadScene(scene);
        EngineHost.RunSeconds(seconds);
        Console.WriteLine("Done: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", frame " + Time.frameCount +
                          ", StartsCount " + PlayerPrefs.GetInt("StartsCount"));
        return 0;
    }
}
