// Stand-in for UnityEngine.Object (plain, for running the scripts outside Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Two distinct destroyed objects compare equal here, because both count as dead; in Unity,
    /// where neither side is a null reference, only the same instance is equal.
    /// </summary>
    public class Object
    {
        [NonSerialized] static int lastId;
        [NonSerialized] readonly int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // Unity's null rule: a destroyed object equals null and is false.
        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool da = Dead(a), db = Dead(b);
            return da || db ? da && db : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;

        public static void Destroy(Object obj, float t = 0f) => EngineHost.DestroyLater(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
            else go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var all = FindObjectsOfType(typeof(T));
            var result = new T[all.Length];
            Array.Copy(all, result, all.Length);
            return result;
        }
        // Active objects in the scene only (not prefabs or other assets).
        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            if (type == typeof(GameObject))
            {
                foreach (var go in EngineHost.sceneObjects)
                    if (!go.destroyed && go.activeInHierarchy) result.Add(go);
            }
            else
            {
                foreach (var c in EngineHost.components)
                    if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) result.Add(c);
            }
            return result.ToArray();
        }

        // ---- Instantiate: clones the hierarchy with its components and their field values ----

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, null, true, true, position, rotation);

        static T Clone<T>(T original, Transform parent, bool worldStays, bool place, Vector3 pos, Quaternion rot) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // An object that is neither a GameObject nor a component is copied with
                // MemberwiseClone, which is shallow and keeps the original's id, so the clone
                // gives the same hash code. Unity gives each new instance its own instance ID.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, map);
            foreach (var pair in map)
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.name = srcGo.name + "(Clone)";
            var t = root.transform;
            if (parent == null || worldStays)
            {
                t.localPosition = srcGo.transform.position;
                t.localRotation = srcGo.transform.rotation;
            }
            if (place) { t.localPosition = pos; t.localRotation = rot; }
            EngineHost.Register(root, parent != null && parent.gameObject.isAsset);
            if (parent != null) t.SetParent(parent, worldStays);
            EngineHost.Created(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = GameObject.Raw(src.transform.GetType());
            map[src] = go;
            map[src.transform] = go.transform;
            go.name = src.name;
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelf = src.activeSelf;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parent_ = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        // Every field not marked [NonSerialized], from the type up to Object; objects inside the clone are remapped,
        // collections are copied (so clones do not share them), the rest is shallow-copied.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var type = src.GetType(); type != null && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.Attributes & FieldAttributes.NotSerialized) == 0) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out var m) ? m : v;
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            var type = v.GetType();
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (v is IDictionary && type.IsGenericType) return Activator.CreateInstance(type, v);
            return v;
        }
    }
}
