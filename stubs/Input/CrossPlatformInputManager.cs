// Stand-in for UnityStandardAssets.CrossPlatformInput's CrossPlatformInputManager (virtual buttons), plain.
// GetButtonDown is true from SetButtonDown until read once (so a press and release between two frames is still
// seen as a press, as in Unity).
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly HashSet<string> _down = new HashSet<string>();

        public static void SetButtonDown(string name)
        {
            _down.Add(name);
        }

        // The release: nothing reads a held button.
        public static void SetButtonUp(string name)
        {
        }

        public static bool GetButtonDown(string name)
        {
            return _down.Remove(name);
        }
    }
}
