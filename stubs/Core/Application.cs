// Stand-in for UnityEngine's Application and Screen (plain, for running the scripts outside Unity).
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => EngineHost.DataPath;
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static string version => "1.0";
        public static string identifier => "com.example.game";

        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        // Sends OnApplicationQuit to the behaviours, as the player does before it closes.
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineHost.SendToAll("OnApplicationQuit");
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }
}
