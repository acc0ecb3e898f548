// Stand-in for UnityEngine's GameObject (plain, for running the scripts outside Unity).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset, dontDestroy;

        /// <summary>
        /// Any string is accepted here; Unity refuses a tag that is not defined in the project's
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Takes any int here, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            t.gameObject = this;
            this.components.Add(t);
            EngineHost.Register(this, false);
            foreach (var type in components)
                if (type != typeof(Transform) && type != typeof(RectTransform)) AddComponent(type);
        }

        GameObject(Transform t) { t.gameObject = this; components.Add(t); }
        // An unregistered object with a bare transform of the given type (Instantiate and CreatePrefab fill it).
        internal static GameObject Raw(Type transformType) => new GameObject((Transform)Activator.CreateInstance(transformType, true));

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        /// <summary>
        /// Ignores RequireComponent and DisallowMultipleComponent on the added type, which Unity
        /// honors by adding the required components first and refusing a second instance.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { EnsureRectTransform(); return transform; }
            if (typeof(UnityEngine.EventSystems.UIBehaviour).IsAssignableFrom(type)) EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (!isAsset) EngineHost.components.Add(c);
            if (c is MonoBehaviour mb) EngineHost.Wake(mb);
            return c;
        }

        // UI: swaps a plain Transform for a RectTransform keeping place, parent and children.
        internal void EnsureRectTransform()
        {
            var old = transform;
            if (old is RectTransform) return;
            var rt = new RectTransform { gameObject = this };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt.parent_ = old.parent_;
            if (old.parent_ != null) old.parent_.children[old.parent_.children.FindIndex(x => ReferenceEquals(x, old))] = rt;
            rt.children.AddRange(old.children);
            foreach (var child in rt.children) child.parent_ = rt;
            components[0] = rt;
            int i = EngineHost.components.FindIndex(x => ReferenceEquals(x, old));
            if (i >= 0) EngineHost.components[i] = rt;
            old.destroyed = true;
        }

        internal Component FindComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list, bool first)
        {
            foreach (var c in go.components)
                if (c is T t) { list.Add(t); if (first) return; }
            foreach (var child in go.transform.children)
            {
                if (!includeInactive && !child.gameObject.activeSelf) continue;
                Collect(child.gameObject, includeInactive, list, first);
                if (first && list.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string methodName, object value = null)
        {
            if (activeInHierarchy && !EngineHost.SendMessageToBehaviours(this, methodName, value))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Active scene objects only; a name with '/' is a path ("/" first: from a root object).
        public static GameObject Find(string name)
        {
            string first = name, rest = null;
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) name = name.Substring(1);
            int slash = name.IndexOf('/');
            if (slash >= 0) { first = name.Substring(0, slash); rest = name.Substring(slash + 1); }
            else first = name;
            foreach (var go in EngineHost.sceneObjects)
            {
                if (go.destroyed || go.name != first || !go.activeInHierarchy) continue;
                if (rootOnly && go.transform.parent != null) continue;
                if (rest == null) return go;
                var t = go.transform.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// A tag that is not defined just matches nothing here, while Unity throws a UnityException
        /// for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var list = new List<GameObject>();
            foreach (var go in EngineHost.sceneObjects)
                if (!go.destroyed && go.tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }
    }
}
