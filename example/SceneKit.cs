// SceneKit: the small helpers the example's scene builders share (plain code, no engine of its own).
//
// API (all static, `using static SceneKit;` or SceneKit.X):
//   GameObject Obj(string name, Transform parent = null)             a GameObject, parented (world pos kept at 0)
//   GameObject UIObj(string name, Transform parent = null)           a GameObject with a RectTransform
//   T Add<T>(GameObject go) where T : Component                      go.AddComponent<T>()
//   Button UIButton(string name, Transform parent, UnityAction onClick = null)   UI object + Image + Button,
//                                                                    onClick.AddListener(onClick) when given
//   Text UIText(string name, Transform parent, string text = "")     UI object + Text
//   Image UIImage(string name, Transform parent, Sprite sprite = null)   UI object + Image
//   Sprite BlankSprite(string path)                                  Resources.Load<Sprite>(path) (blank when missing)
//   AudioClip Clip(string name)                                      a blank AudioClip with that name
//   GameObject Prefab(string name)                                   EngineHost.CreatePrefab(name) (an asset;
//                                                                    children made with Obj(.., prefab.transform) are assets too)
//   GameObject ResourcePrefab(string path)                           a prefab named after the path's last part,
//                                                                    registered so Resources.Load(path) serves it
//   void Resource(string path, Object asset)                         EngineHost.RegisterResource(path, asset)
//   void Set(object target, string field, object value)              sets a (private) field by reflection,
//                                                                    searching base classes; throws if missing
//   object Get(object target, string field)                          reads one the same way
//   void Click(Button button)                                        a player's click through the button
//
// Also for later scenes: MenuScenes.EnsurePersistentManagers() adds the menu's kept managers (AudioController
// with its clips, AdsManager, FlurryManager, MyPurchaseEvents) when none is alive, as for a direct start.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class SceneKit
{
    public static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject UIObj(string name, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static Button UIButton(string name, Transform parent, UnityAction onClick = null)
    {
        var go = UIObj(name, parent);
        var image = go.AddComponent<Image>();
        var button = go.AddComponent<Button>();
        button.targetGraphic = image;
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    public static Text UIText(string name, Transform parent, string text = "")
    {
        var t = UIObj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image UIImage(string name, Transform parent, Sprite sprite = null)
    {
        var image = UIObj(name, parent).AddComponent<Image>();
        if (sprite != null) image.sprite = sprite;
        return image;
    }

    public static Sprite BlankSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }

    public static AudioClip Clip(string name)
    {
        var clip = new AudioClip(name, 1f);                 // a blank second, so a played sound shows as playing
        clip.name = name;
        return clip;
    }

    public static GameObject Prefab(string name)
    {
        return EngineHost.CreatePrefab(name);
    }

    public static GameObject ResourcePrefab(string path)
    {
        int slash = path.LastIndexOf('/');
        var prefab = EngineHost.CreatePrefab(slash < 0 ? path : path.Substring(slash + 1));
        EngineHost.RegisterResource(path, prefab);
        return prefab;
    }

    public static void Resource(string path, Object asset)
    {
        EngineHost.RegisterResource(path, asset);
    }

    public static void Set(object target, string field, object value)
    {
        FindField(target, field).SetValue(target, value);
    }

    public static object Get(object target, string field)
    {
        return FindField(target, field).GetValue(target);
    }

    public static void Click(Button button)
    {
        button.OnPointerClick(new PointerEventData(null));
    }

    static FieldInfo FindField(object target, string field)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                   BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, flags);
            if (f != null) return f;
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }
}
