// Stand-in for UnityStandardAssets.CrossPlatformInput's CrossPlatformInputManager (virtual buttons), plain.
// GetButtonDown is true from SetButtonDown until read once (so a press and release between two frames is still
// seen as a press, as in Unity); GetButtonUp likewise from SetButtonUp until read once.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        private static readonly HashSet<string> _held = new HashSet<string>();
        private static readonly HashSet<string> _down = new HashSet<string>();
        private static readonly HashSet<string> _up = new HashSet<string>();

        public static void SetButtonDown(string name)
        {
            _held.Add(name);
            _down.Add(name);
        }

        public static void SetButtonUp(string name)
        {
            _held.Remove(name);
            _up.Add(name);
        }

        public static bool GetButtonDown(string name)
        {
            return _down.Remove(name);
        }
    }
}
