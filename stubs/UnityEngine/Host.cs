/*
 * Stand-in for the Unity player's frame loop, written for this project: it keeps the scene's root
 * objects, runs Start / FixedUpdate / Update / LateUpdate / OnGUI, the coroutines, the DOTween
 * stand-in's update and the deferred Destroy, and advances Time by a fixed step. The host side (the
 * example and the tests) steps frames, registers prefabs under a bundle, sets Input and resets the
 * world.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static bool s_EndOfFrame;

        /// <summary>Seconds one frame lasts (unscaled).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Every message the game logged, in order, with its type.</summary>
        public static readonly List<(LogType type, string message)> Log = new List<(LogType, string)>();

        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }

        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        /// <summary>Every live object of the scene, roots first then their children, depth first.</summary>
        public static IEnumerable<GameObject> SceneObjects()
        {
            return s_Roots.ToList().Where(r => !r.m_IsAsset && !r.m_Destroyed).SelectMany(Lifecycle.Tree);
        }

        /// <summary>Makes go a prefab asset kept under bundle/name: it takes no part in the frame loop.</summary>
        public static void RegisterPrefab(string bundle, GameObject go)
        {
            go.m_IsAsset = true;
            RemoveRoot(go);
            s_Prefabs[bundle + "/" + go.name] = go;
        }

        /// <summary>A new empty prefab root: components added under it get no Awake until it is instantiated.</summary>
        public static GameObject NewPrefab(string name)
        {
            var go = new GameObject(name);
            go.m_IsAsset = true;
            RemoveRoot(go);
            return go;
        }

        public static GameObject FindPrefab(string bundle, string name)
        {
            s_Prefabs.TryGetValue(bundle + "/" + name, out var go);
            return go;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameStep);
            var behaviours = SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
            foreach (var mb in behaviours)
            {
                if (!mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Lifecycle.Send(mb, "Start");
                }
            }
            // FixedUpdate runs exactly once a frame here, whereas Unity calls it zero or more
            // times a frame on its own fixed timestep.
            Run(behaviours, "FixedUpdate");
            Run(behaviours, "Update");
            RunCoroutines(false);
            DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            Run(behaviours, "LateUpdate");
            GUILayout.Labels.Clear();
            // OnGUI runs once a frame here, whereas Unity can call it several times a frame, once
            // for each GUI event such as layout and repaint.
            Run(behaviours, "OnGUI");
            GUILayout.Click = null;
            RunCoroutines(true);
            foreach (var d in s_Destroys.Where(d => d.time <= Time.time).ToList())
            {
                s_Destroys.Remove(d);
                d.obj.DestroyNow();
            }
            Time.frameCount++;
        }

        /// <summary>Runs frames until the given (scaled) seconds have passed.</summary>
        public static void Run(float seconds)
        {
            var end = Time.time + seconds - FrameStep * 0.01f;
            int guard = 0;
            do { Step(); } while (Time.time < end && ++guard < 1000000 && Time.timeScale > 0);
        }

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        static void Run(List<MonoBehaviour> behaviours, string method)
        {
            foreach (var mb in behaviours)
            {
                if (mb.m_Started && mb.isActiveAndEnabled && !mb.m_Destroyed) Lifecycle.Send(mb, method);
            }
        }

        /// <summary>Puts the world back as it was before any object was made.</summary>
        public static void Reset()
        {
            DG.Tweening.DOTween.KillAll();
            s_Roots.Clear();
            s_Coroutines.Clear();
            s_Destroys.Clear();
            s_Prefabs.Clear();
            Log.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            EventSystems.EventSystem.current = null;
            Advertisements.Advertisement.Available = true;
            Advertisements.Advertisement.ShowResult = Advertisements.ShowResult.Finished;
            Advertisements.Advertisement.Shown.Clear();
            Purchasing.StandardPurchasingModule.PaymentProvider = null;
            AndroidNotifications.Scheduled.Clear();
            GUILayout.Click = null;
            GUILayout.Labels.Clear();
        }

        internal static void ScheduleDestroy(Object obj, float t) { s_Destroys.Add((obj, Time.time + t)); }

        internal static void SendToAll(string method, object arg)
        {
            foreach (var mb in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList())
                Lifecycle.Send(mb, method, arg);
        }

        /// <summary>Tells every active script that the application was paused or resumed.</summary>
        public static void Pause(bool paused) { SendToAll("OnApplicationPause", paused); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner && c == routine).ToList())
                Finish(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner).ToList()) Finish(co);
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            s_EndOfFrame = endOfFrame;
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.m_Done || co.m_StartFrame == Time.frameCount && !endOfFrame && !(co.m_Wait is WaitForEndOfFrame)) continue;
                if (co.m_Owner == null || co.m_Owner.m_Destroyed) { Finish(co); continue; }
                if (Ready(co.m_Wait, endOfFrame)) Advance(co);
            }
        }

        static bool Ready(object wait, bool endOfFrame)
        {
            switch (wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds w: return !endOfFrame && Time.time >= w.m_Until;
                case Coroutine c: return !endOfFrame && c.m_Done;
                case AsyncOperation a: return !endOfFrame && a.isDone;
                default: return !endOfFrame;
            }
        }

        static void Advance(Coroutine co)
        {
            co.m_StartFrame = Time.frameCount;
            while (co.m_Stack.Count > 0)
            {
                var top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w) w.m_Until = Time.time + w.m_Seconds;
                co.m_Wait = current;
                return;
            }
            Finish(co);
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal bool m_Done;
        internal int m_StartFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// A new operation counts as done at once unless this check is replaced, whereas a real
        /// Unity load finishes only when its work is done.
        /// </summary>
        internal Func<bool> m_IsDone = () => true;
        public bool isDone { get { return m_IsDone(); } }
        /// <summary>
        /// Progress is only 0 or 1 here, whereas Unity reports values in between while an operation
        /// loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
    }
}
