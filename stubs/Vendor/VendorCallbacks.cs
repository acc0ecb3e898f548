// Not a stand-in itself: runs the vendor stand-ins' callbacks on the next frame (an ad closing, a store answer),
// as the real SDKs answer later rather than inside the call.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class VendorCallbacks
    {
        private static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
        private static VendorCallbacksRunner runner;

        // Runs the action in the next frame's Update (after the frame now running).
        internal static void NextFrame(Action action)
        {
            if (runner == null)
            {
                // A runner destroyed by a reset takes its callbacks with it.
                pending.Clear();
                var go = new GameObject("VendorCallbacks");
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<VendorCallbacksRunner>();
            }
            pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }

        internal static void RunDue()
        {
            var due = pending.FindAll(p => p.Key < Time.frameCount);
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due) p.Value();
        }
    }

    internal class VendorCallbacksRunner : MonoBehaviour
    {
        private void Update()
        {
            VendorCallbacks.RunDue();
        }
    }
}
