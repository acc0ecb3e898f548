// Stand-in for UnityEngine's Resources and AssetBundle (plain, for running the scripts outside Unity):
// Resources serves what the host registered; an asset bundle is a file, holds no assets, and is refused
// while a bundle of the same file is loaded and not unloaded, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Load<Object>(path);

        // A missing Sprite is a blank one named after the path; other missing assets are null.
        public static T Load<T>(string path) where T : Object
        {
            if (EngineHost.resources.TryGetValue(path, out var asset) && As<T>(asset) is T found) return found;
            if (typeof(T) != typeof(Sprite)) return null;
            if (!EngineHost.blankSprites.TryGetValue(path, out var sprite))
                EngineHost.blankSprites[path] = sprite = new Sprite { name = Path.GetFileName(path) };
            return sprite as T;
        }

        // Every entry in the folder (and below it) of the type asked for.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            string folder = path.TrimEnd('/') + "/";
            foreach (var pair in EngineHost.resources)
                if ((pair.Key == path || pair.Key.StartsWith(folder) || path == "") && As<T>(pair.Value) is T found) list.Add(found);
            return list.ToArray();
        }

        // A prefab asked for as one of its components gives that component.
        static Object As<T>(Object asset) where T : Object
        {
            if (asset is T) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.FindComponent(typeof(T));
            return null;
        }
    }

    public class AssetBundle : Object
    {
        internal static readonly HashSet<string> loaded = new HashSet<string>();
        string path;

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) && loaded.Add(path) ? new AssetBundle { name = Path.GetFileName(path), path = path } : null;

        public Object[] LoadAssetWithSubAssets(string name) => new Object[0];

        public void Unload(bool unloadAllLoadedObjects) => loaded.Remove(path);
    }
}
