// The one test helper: builds the objects a prefab would hold (engine scenes are not written) and
// registers them with the stand-in, then starts the game's first scene as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Layout
{
    /// <summary>Length given to every empty array of objects a layout holds.</summary>
    const int ArrayLength = 8;

    /// <summary>The overlays a prefab holds hidden until the game shows them.</summary>
    static readonly string[] Overlays = { "m_OpenGo", "m_ResetGo", "m_PasswordGo", "m_DrawPanel", "m_FailedPanel", "m_MemoryBg", "m_MemoryGo",
        "m_BigGo", "m_AdRemoveGo", "m_AdSelectPanel", "m_BuyPanel", "m_TipPanel", "m_DiscountPurchase", "m_BlackHoleGo", "m_FloatingGo",
        "m_PopsGo", "m_CWOkGo", "m_CWYNGo", "m_ChGo", "m_EndGos", "m_BgGos" };

    /// <summary>
    /// A prefab named name with component T (and the extra components), whose null serialized
    /// object fields are filled with children of the right type, as the prefab's hierarchy holds
    /// them; registered under the bundle.
    /// </summary>
    public static T Prefab<T>(string name = null, params Type[] extra) where T : Component
    {
        var root = Host.NewPrefab(name ?? typeof(T).Name);
        foreach (var t in extra) root.AddComponent(t);
        var c = root.AddComponent<T>();
        Fill(c, root.transform, 0);
        Host.RegisterPrefab("prefabs", root);
        return c;
    }

    /// <summary>A child of parent with component T, its fields filled the same way.</summary>
    public static T Child<T>(Transform parent, string name = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.transform.SetParent(parent, false);
        var c = typeof(T) == typeof(RectTransform) || typeof(T) == typeof(Transform) ? go.GetComponent<T>() : go.AddComponent<T>();
        Fill(c, go.transform, 1);
        return c;
    }

    static void Fill(object target, Transform parent, int depth)
    {
        // A chicken's prefab holds its two frame animations, walking and pecking.
        if (target is ChickenControl)
        {
            Child<PlayFrameBySprites>(parent);
            Child<PlayFrameBySprites>(parent);
        }
        for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || f.GetValue(target) != null) continue;
                var value = Make(f.FieldType, f.Name, parent, depth);
                if (value != null) f.SetValue(target, value);
            }
        }
    }

    static object Make(Type t, string name, Transform parent, int depth)
    {
        if (t.IsArray)
        {
            var e = t.GetElementType();
            if (!typeof(UnityEngine.Object).IsAssignableFrom(e) && !IsSerializableClass(e)) return null;
            var a = Array.CreateInstance(e, ArrayLength);
            for (int i = 0; i < a.Length; i++) a.SetValue(Make(e, name + i, parent, depth), i);
            return a;
        }
        if (t == typeof(GameObject))
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(!Overlays.Any(name.StartsWith));
            return go;
        }
        if (typeof(Component).IsAssignableFrom(t))
        {
            // A field that points back at an owner (a mission, a pop-up) holds that owner, as the prefab links it.
            for (var p = parent; p != null && t.Assembly == typeof(GameManager).Assembly; p = p.parent)
            {
                var owner = p.GetComponents<Component>().FirstOrDefault(t.IsInstanceOfType);
                if (owner != null) return owner;
            }
            if (t.IsAbstract || depth > 2 || typeof(WindowBase).IsAssignableFrom(t)) return null;
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
            var c = go.AddComponent(t);
            // A pop-up or panel stays hidden until the game opens it.
            if (c is PopBase || c is PanelBase) go.SetActive(false);
            if (t.Assembly != typeof(GameObject).Assembly) Fill(c, go.transform, depth + 1);
            return c;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            if (t.IsAbstract) return null;
            var asset = (UnityEngine.Object)Activator.CreateInstance(t);
            asset.name = name;
            return asset;
        }
        if (IsSerializableClass(t) && depth < 3)
        {
            var o = Activator.CreateInstance(t);
            Fill(o, parent, depth + 1);
            return o;
        }
        return null;
    }

    static bool IsSerializableClass(Type t)
    {
        return t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly == typeof(GameManager).Assembly;
    }
}

/// <summary>Starts the game as its first scene does, with the layouts a test registers.</summary>
static class Game
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    /// <summary>A fresh world and an empty save folder.</summary>
    public static void Reset(bool keepSave = false)
    {
        Host.Reset();
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("UNITY_SYSTEM_LANGUAGE", "English");
        // The game's request stays on this machine: a closed port, unless a test maps the hosts itself.
        if (Environment.GetEnvironmentVariable("GAME_SERVER_HOST_MAP") == null)
            Environment.SetEnvironmentVariable("GAME_SERVER_HOST_MAP", "api.gamestudio.example=127.0.0.1:9,api.cn.gamestudio.example=127.0.0.1:9");
        if (!keepSave && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
        Directory.CreateDirectory(DataPath);
    }

    /// <summary>The layouts every start-up opens: the UI root and the start, bag, common, chat and dialog windows.</summary>
    public static void RegisterCommon()
    {
        var root = Layout.Prefab<UIRoot>("UIRoot", typeof(Canvas), typeof(CanvasScaler));
        root.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1136, 640);
        root.m_FloatingTrans.gameObject.AddComponent<Image>();
        foreach (var w in new[] { typeof(Window_Start), typeof(Window_Bag), typeof(Window_Common), typeof(Window_Chat), typeof(Window_CW), typeof(Window_Tips), typeof(Window_Setting), typeof(Window_Map), typeof(Window_MoreGame), typeof(Window_EndSelect), typeof(Window_Mail) })
        {
            typeof(Layout).GetMethod("Prefab").MakeGenericMethod(w).Invoke(null, new object[] { null, new Type[0] });
        }
        Layout.Prefab<ChXXYNormal>("XXYNormal");
        Layout.Prefab<ChXXYDemon>("XXYDemon");
        Layout.Prefab<ChBaiHu>("BaiHu");
        var bagItem = Layout.Prefab<BagItem>("BagItem");
        bagItem.m_Icon.gameObject.AddComponent<Outline>();
        var bag = Host.FindPrefab("prefabs", "Window_Bag").GetComponent<Window_Bag>();
        bag.m_BagItemPrefab = bagItem.gameObject;
        bag.m_VerticalTrans.gameObject.AddComponent<VerticalLayoutGroup>();
        bag.m_CombiInfos = new CSInfo[0];
        bag.m_SplitInfos = new CSInfo[0];
        var start = Host.FindPrefab("prefabs", "Window_Start").GetComponent<Window_Start>();
        // Window_Start's sound icon sits on its sound button; Window_Common's click ripple is an image.
        start.m_SoundImage.transform.SetParent(Layout.Child<Button>(start.transform, "SoundButton").transform, false);
        Host.FindPrefab("prefabs", "Window_Common").GetComponent<Window_Common>().m_ClickEffectTrans.gameObject.AddComponent<Image>();
    }

    /// <summary>Resets, registers the common layouts (then sets them up by layout), creates the first scene and runs until Init has run.</summary>
    public static GameManager Start(bool keepSave = false, Action layout = null)
    {
        Reset(keepSave);
        RegisterCommon();
        layout?.Invoke();
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<TransitionManager>().m_Mat = new Material();
        var gm = new GameObject("GameManager").AddComponent<GameManager>();
        for (int i = 0; i < 20 && gm.m_WindowManager == null; i++) Host.Step();
        Host.Frames(3);
        return gm;
    }

    /// <summary>The mission's prefab (under name, else its own) with one chapter, no operations and no locks.</summary>
    public static T Mission<T>(string name = null) where T : MissionBase
    {
        var m = Layout.Prefab<T>(name ?? typeof(T).Name);
        m.m_OperationDatas = new[] { new ChapterOperationDatas { m_ChapterOperationDatas = new OperationBase[0] } };
        m.m_ChapterLocks = new[] { new ChapterLocks { m_Locks = new ChapterLock[0] } };
        return m;
    }

    /// <summary>Starts the game and enters the extra mission from the start window, its prefab set up by layout.</summary>
    public static T Extra<T>(Action<T> layout = null) where T : MissionBase
    {
        Start();
        var m = Mission<T>();
        layout?.Invoke(m);
        Window<Window_Start>(WindowName.Window_Start).Btn_EnterExtra((int)Enum.Parse<MissionName>(typeof(T).Name));
        Host.Frames(3);
        Assert.False(Window<Window_Start>(WindowName.Window_Start).gameObject.activeSelf);
        return (T)MissionManager.Instance.m_MissionNow;
    }

    /// <summary>A tap at a position of the UI (its centre is 0, 0) on the tutorial mask.</summary>
    public static void TapGuide(float x, float y)
    {
        UIRoot.Instance.m_Guide.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(x + Screen.width / 2f, y + Screen.height / 2f) });
    }

    /// <summary>A saved mission value, -1 when none was saved.</summary>
    public static int Value(string key) { return GameDataManager.Instance.GetMissionData(key, -1); }

    /// <summary>A field the game keeps internal, read or set as its own code does.</summary>
    static FieldInfo Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    public static void Set(object target, string field, object value) { Field(target, field).SetValue(target, value); }

    public static object Get(object target, string field) { return Field(target, field).GetValue(target); }

    public static T Window<T>(WindowName name) where T : WindowBase
    {
        return WindowManager.Instance.GetWindow<T>(name);
    }

    public static Window_Bag Bag { get { return Window<Window_Bag>(WindowName.Window_Bag); } }

    public static bool Saved(string key) { return GameDataManager.Instance.GetOpreationData(key); }

    public static bool Has(string item) { return Bag.GetItem(item, out _); }

    /// <summary>Puts the item in the bag, as a pick-up does.</summary>
    public static BagItem Give(string item)
    {
        GameDataManager.Instance.GetItemInfo(item, out var info);
        return Bag.GetItem(info, false, true);
    }

    /// <summary>Gives the item and taps it in the bag, as a player selects what they picked up.</summary>
    public static void Select(string item) { Give(item).Btn_ItemClick(); }

    /// <summary>Every error or exception the game logged.</summary>
    public static string[] Errors()
    {
        return Host.Log.Where(l => l.type == LogType.Exception || l.type == LogType.Error).Select(l => l.message).ToArray();
    }
}
