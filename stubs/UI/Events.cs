// Stand-in for UnityEngine.Events (UnityAction, UnityEvent), plain, for running the scripts outside Unity.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A list of listeners called in the order added. Only runtime listeners (no inspector-wired calls).
    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null) _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.RemoveAll(l => l == call);
        }

        public void Invoke()
        {
            // A copy, so listeners may add or remove listeners while being called.
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }
}
