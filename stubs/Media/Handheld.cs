// Stand-in for UnityEngine's Handheld (plain, for running the scripts outside Unity).
namespace UnityEngine
{
    public static class Handheld
    {
        // No device: the vibration is logged.
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }
}
