// Stand-in for UnityEngine's Debug and Gizmos (plain, for running the scripts outside Unity): logs go to
// EngineHost.Log, drawing does nothing.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => EngineHost.AddLog(message == null ? "Null" : message.ToString());
        public static void LogWarning(object message) => EngineHost.AddLog("Warning: " + message);
        public static void LogError(object message) => EngineHost.AddLog("Error: " + message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
