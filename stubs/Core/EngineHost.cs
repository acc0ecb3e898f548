// Stand-in for the Unity player loop: object registry, lifecycle messages by reflection, frame loop, coroutines,
// deferred Destroy and scene loading, with the host API that the example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // ---- host API ----

        public static float FrameDelta = 1f / 30f;
        public static bool Echo = true;
        public static readonly List<string> Log = new List<string>();

        static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "run-data");
        public static string DataPath { get { return dataPath; } set { dataPath = value; PlayerPrefs.Load(); } }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void LoadScene(string name) => LoadNow(name);

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameDelta - 1e-4);
            Step(Math.Max(frames, 1));
        }

        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            sceneObjects.Clear(); components.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            resources.Clear(); blankSprites.Clear(); AssetBundle.loaded.Clear();
            pendingScene = null;
            activeScene = default;
            building = false;
            SceneManager.Clear();
            Time.Reset();
            Log.Clear();
            PlayerPrefs.Load();
        }

        public static GameObject CreatePrefab(string name)
        {
            var go = GameObject.Raw(typeof(Transform));
            go.name = name;
            go.isAsset = true;
            return go;
        }

        public static void RegisterResource(string path, Object asset) => resources[path] = asset;

        // ---- state ----

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Sprite> blankSprites = new Dictionary<string, Sprite>();
        static readonly List<Tuple<Object, double>> pendingDestroy = new List<Tuple<Object, double>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string pendingScene;
        internal static Scene activeScene;
        static bool building;

        internal static void AddLog(string line)
        {
            Log.Add(line);
            if (Echo) Console.WriteLine(line);
        }

        // ---- registry ----

        // Puts a new object and its subtree into the scene (or marks them assets).
        internal static void Register(GameObject go, bool asAsset)
        {
            go.isAsset = asAsset;
            if (!asAsset)
            {
                sceneObjects.Add(go);
                components.AddRange(go.components);
            }
            foreach (var child in go.transform.children) Register(child.gameObject, asAsset);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            Unregister(go);
            foreach (var child in go.transform.children) MakeAsset(child.gameObject);
        }

        static void Unregister(GameObject go)
        {
            Remove(sceneObjects, go);
            foreach (var c in go.components) Remove(components, c);
        }

        // By reference: two destroyed objects are equal under Unity's null rule.
        internal static void Remove<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            methods[(type, name)] = found;
            return found;
        }

        // Calls the method (0 or 1 parameter) if the behaviour has it; an exception is logged as Unity does.
        internal static object Call(MonoBehaviour mb, string method, object arg)
        {
            var m = FindMethod(mb.GetType(), method);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
            catch (ArgumentException e) { LogException(e); }
            return null;
        }

        static void Message(MonoBehaviour mb, string method, object arg = null)
        {
            // Any message that returns an IEnumerator is started as a coroutine here, Awake and
            // Update included, while Unity runs only Start and certain event messages such as the
            // collision ones as coroutines.
            if (Call(mb, method, arg) is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, null);
        }

        internal static void LogException(Exception e) => AddLog("Error: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);

        // To every MonoBehaviour of the object, enabled or not (trigger, collision, IK and other messages).
        internal static bool SendMessageToBehaviours(GameObject go, string method, object arg)
        {
            bool any = false;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && FindMethod(mb.GetType(), method) != null)
                {
                    any = true;
                    Message(mb, method, arg);
                }
            return any;
        }

        // ---- lifecycle ----

        // Awake (once) and OnEnable for a behaviour of an active scene object; deferred while a scene is built.
        internal static void Wake(MonoBehaviour mb)
        {
            var go = mb.gameObject;
            if (building || go.isAsset || mb.destroyed || !go.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Message(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && go.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Message(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Message(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.enabled) { if (mb.awoken) Wake(mb); }
            else Sleep(mb);
        }

        // After activeSelf or the parent changed: wakes or puts to sleep the subtree as its activeInHierarchy moved.
        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was == now) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb) Wake(mb);
            foreach (var child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    Sleep(mb);
                    StopCoroutines(mb, r => true);
                }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        // After Instantiate: Awake and OnEnable now, unless a scene is being built.
        internal static void Created(GameObject root)
        {
            if (!root.isAsset) Activate(root);
        }

        // ---- destroy ----

        internal static void DestroyLater(Object obj, float t)
        {
            if (obj == null) return;
            pendingDestroy.Add(Tuple.Create(obj, Time.timeD + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray()) Destroyed(c);
                foreach (var g in all) { g.destroyed = true; Unregister(g); }
                if (go.transform.parent_ != null) Remove(go.transform.parent_.children, go.transform);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Sleep(mb);
                Destroyed(c);
                Remove(c.gameObject.components, c);
                Remove(components, c);
            }
            else obj.destroyed = true;
        }

        static void Subtree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var child in go.transform.children) Subtree(child.gameObject, all);
        }

        static void Destroyed(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, r => true);
                if (mb.awoken) Message(mb, "OnDestroy");
            }
            try { c.EngineOnDestroy(); } catch (Exception e) { LogException(e); }
            c.destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, root = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Runs the routine to its next yield; a yielded IEnumerator runs nested at once.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); EndCoroutine(c); return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { EndCoroutine(c); ResumeWaiters(c); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitFor = y;
                c.waitFrame = Time.frameCount;
                if (y is WaitForSeconds w) c.waitUntil = Time.timeD + w.seconds;
                return;
            }
        }

        static void EndCoroutine(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        // A routine waiting on `yield return StartCoroutine(..)` goes on as soon as that one ends.
        static void ResumeWaiters(Coroutine ended)
        {
            foreach (var c in coroutines.ToArray())
                if (!c.done && ReferenceEquals(c.waitFor, ended)) Advance(c);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, mb) && match(c)) EndCoroutine(c);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.waitFor is WaitForEndOfFrame != endOfFrame) continue;
                if (!endOfFrame)
                {
                    if (c.waitFor is Coroutine other) { if (!other.done) continue; }
                    else if (c.waitFrame >= Time.frameCount) continue;
                    if (c.waitFor is WaitForSeconds && Time.timeD < c.waitUntil) continue;
                }
                Advance(c);
            }
        }

        // ---- the frame ----

        static bool Runs(MonoBehaviour mb) => mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        static void Frame()
        {
            Time.Advance(FrameDelta);
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.started && mb.awoken && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Message(mb, "Start");
                }
            if (Time.timeScale > 0f)
            {
                // FixedUpdate and one physics step run exactly once per frame whenever timeScale
                // is above zero, unlike Unity, which runs zero or more fixed steps per frame so
                // that physics keeps pace with fixedDeltaTime.
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Broadcast("Update");
            RunCoroutines(false);
            foreach (var c in components.ToArray())
                if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                    try { c.EngineUpdate(); } catch (Exception e) { LogException(e); }
            Broadcast("LateUpdate");
            RunCoroutines(true);
            FlushDestroys();
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                LoadNow(s);
            }
        }

        // Also right after a scene's Awake calls: what destroys itself in Awake gets no Start.
        static void FlushDestroys()
        {
            foreach (var d in pendingDestroy.ToArray())
                if (d.Item2 <= Time.timeD) { Remove(pendingDestroy, d); DestroyNow(d.Item1); }
        }

        static void Broadcast(string method)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && Runs(mb)) Message(mb, method);
        }

        internal static void SendToAll(string method)
        {
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Message(mb, method);
        }

        // ---- scenes ----

        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
                return;
            }
            var old = activeScene;
            foreach (var go in sceneObjects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
            if (old.name != null) SceneManager.RaiseUnloaded(old);
            activeScene = new Scene(name);
            building = true;
            try { build(); }
            finally { building = false; }
            for (int i = 0; i < components.Count; i++)
                if (components[i] is MonoBehaviour mb && !mb.awoken) Wake(mb);
            FlushDestroys();
        }
    }
}
