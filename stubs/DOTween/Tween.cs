/*
 * Stand-in for DOTween's tweens (DG.Tweening), written for this project's scripts; not DOTween's
 * code. Tweens and sequences move their values over the frames the Unity stand-in runs, on scaled
 * time: delays, loops (Restart / Yoyo, -1 forever), auto-kill, play / pause / backwards / rewind /
 * restart / complete / kill, and the callbacks. A new tween plays from the next update and reads
 * its start value when it starts (after its delay). Every ease runs linear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InCirc, InOutCirc, OutBack, OutBounce, InOutBounce }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

    public enum ScrambleMode { None, All }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static T Add<T>(T t) where T : Tween
        {
            s_Tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { s_Tweens.Remove(t); }

        /// <summary>A tweener that reads its start with getter when it starts and sets valueAt(start, fraction).</summary>
        internal static Tweener To<T>(object target, float duration, Func<T> getter, Action<T> setter, Func<T, float, T> valueAt)
        {
            var start = default(T);
            return Add(new Tweener(target, duration, () => start = getter(), f => setter(valueAt(start, f))));
        }

        internal static Tweener FloatTo(object target, float duration, Func<float> getter, Action<float> setter, float endValue)
        {
            return To(target, duration, getter, setter, (s, f) => s + (endValue - s) * f);
        }

        internal static Tweener VectorTo(object target, float duration, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue)
        {
            return To(target, duration, getter, setter, (s, f) => s + (endValue - s) * f);
        }

        /// <summary>Called by the frame loop once a frame: advances every playing tween.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            // This stub ignores unscaledDeltaTime, so every tween runs on scaled time. It also
            // advances every live tween. DOTween's ManualUpdate moves only tweens set to update
            // manually.
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Active) continue;
                if (t.m_Target is UnityEngine.Object o && o == null)
                {
                    t.Kill();
                    continue;
                }
                try { t.Update(deltaTime); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.Kill();
                }
            }
        }

        public static int Kill(object targetOrId, bool complete = false) { return Each(targetOrId, t => t.Kill(complete)); }

        public static int KillAll(bool complete = false)
        {
            var all = s_Tweens.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        /// <summary>Runs op on every live tween of the target, in the order they were made.</summary>
        internal static int Each(object target, Action<Tween> op)
        {
            int n = 0;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Active || !ReferenceEquals(t.m_Target, target)) continue;
                op(t);
                n++;
            }
            return n;
        }
    }

    public abstract class Tween
    {
        internal object m_Target;
        internal float m_Duration;
        internal int m_Loops = 1;
        internal LoopType m_LoopType;
        internal float m_Delay;
        internal float m_DelayDone;
        internal bool m_AutoKill = true;
        internal bool m_Active = true;
        internal bool m_Playing = true;
        internal bool m_PlayDue = true;
        internal bool m_Backwards;
        internal bool m_Started;
        internal bool m_Complete;
        /// <summary>Position over all loops, from 0 to Total.</summary>
        internal float m_Position;
        internal TweenCallback m_OnComplete, m_OnRewind, m_OnStepComplete, m_OnPlay, m_OnPause, m_OnUpdate;

        internal float Total { get { return m_Loops < 0 ? float.PositiveInfinity : m_Duration * m_Loops; } }

        internal virtual void Startup() { }

        /// <summary>Shows the tween at position to inside one loop, coming from position from.</summary>
        internal abstract void Render(float from, float to, bool callbacks);

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal void Update(float dt)
        {
            if (!m_Playing) return;
            if (!m_Backwards && m_DelayDone < m_Delay)
            {
                m_DelayDone += dt;
                if (m_DelayDone < m_Delay) return;
                dt = m_DelayDone - m_Delay;
                m_DelayDone = m_Delay;
            }
            if (m_PlayDue)
            {
                m_PlayDue = false;
                Call(m_OnPlay);
                if (!m_Active || !m_Playing) return;
            }
            float to = m_Backwards ? m_Position - dt : m_Position + dt;
            // Frame steps add up with float error: a hair from either end counts as the end.
            if (Total - to < 1e-4f) to = Total;
            if (to < 1e-4f) to = 0;
            Goto(to, !m_Backwards, true);
            if (!m_Active) return;
            if (m_Backwards ? m_Position <= 0 && !m_Complete : m_Complete)
            {
                if (m_Complete && m_AutoKill) this.Kill();
                else m_Playing = false;
            }
        }

        /// <summary>Moves to a position over all loops and fires the callbacks the move passes.</summary>
        internal void Goto(float to, bool forward, bool callbacks)
        {
            if (!m_Started)
            {
                m_Started = true;
                Startup();
            }
            float from = m_Position, total = Total;
            bool wasComplete = m_Complete;
            m_Position = to = Math.Max(0, Math.Min(to, total));
            m_Complete = total <= 0 ? forward : to >= total;
            int steps = Walk(from, to, callbacks);
            if (m_Complete && !wasComplete) steps++;
            if (!m_Active) return;
            Call(m_OnUpdate);
            for (int i = 0; i < steps && m_Active; i++) Call(m_OnStepComplete);
            if (m_Active && m_Complete && !wasComplete) Call(m_OnComplete);
            if (m_Active && !forward && to <= 0 && (from > 0 || wasComplete)) Call(m_OnRewind);
        }

        int LoopOf(float position)
        {
            if (m_Duration <= 0) return 0;
            int loop = (int)Math.Floor(position / m_Duration);
            return m_Loops < 0 ? loop : Math.Min(loop, m_Loops - 1);
        }

        /// <summary>Renders loop by loop; returns how many loop ends were passed going forward.</summary>
        int Walk(float from, float to, bool callbacks)
        {
            int i = LoopOf(from), j = LoopOf(to), steps = 0;
            float a = from - i * m_Duration;
            for (; i < j; i++, a = 0, steps++) RenderLoop(i, a, m_Duration, callbacks);
            for (; i > j; i--, a = m_Duration) RenderLoop(i, a, 0, callbacks);
            RenderLoop(j, a, m_Complete ? m_Duration : Math.Min(to - j * m_Duration, m_Duration), callbacks);
            return steps;
        }

        void RenderLoop(int loop, float from, float to, bool callbacks)
        {
            if (!m_Active) return;
            if (m_LoopType == LoopType.Yoyo && loop % 2 == 1) Render(m_Duration - from, m_Duration - to, callbacks);
            else Render(from, to, callbacks);
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Startup;
        readonly Action<float> m_Apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Startup = startup;
            m_Apply = apply;
        }

        internal override void Startup() { m_Startup(); }

        internal override void Render(float from, float to, bool callbacks)
        {
            if (m_Target is UnityEngine.Object o && o == null) return;
            m_Apply(m_Duration > 0 ? to / m_Duration : m_Complete ? 1 : 0);
        }
    }

    /// <summary>Tweens and callbacks laid out on one timeline; a nested tween starts when the timeline reaches it.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<(float time, Tween tween, TweenCallback callback)> m_Items = new List<(float, Tween, TweenCallback)>();

        internal Sequence() { }

        public Sequence Append(Tween t) { return Insert(m_Duration, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            if (t.m_Loops < 0) t.m_Loops = 1;
            float at = atPosition + t.m_Delay;
            t.m_Delay = t.m_DelayDone = 0;
            m_Items.Add((at, t, null));
            m_Duration = Math.Max(m_Duration, at + t.Total);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            m_Duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(m_Duration, callback); }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            m_Items.Add((atPosition, null, callback));
            m_Duration = Math.Max(m_Duration, atPosition);
            return this;
        }

        internal override void Render(float from, float to, bool callbacks)
        {
            var items = m_Items.OrderBy(x => x.time).ToList();
            // Nested tweens going back are moved latest first, so the earliest one sets the value.
            for (int k = items.Count - 1; k >= 0 && m_Active; k--)
            {
                if (items[k].tween != null && Direction(items[k].tween, items[k].time, to) < 0) items[k].tween.Goto(to - items[k].time, false, callbacks);
            }
            foreach (var (time, tween, callback) in items)
            {
                if (!m_Active) return;
                if (tween == null)
                {
                    if (callbacks && to > from && (time > from || time == 0 && from == 0) && time <= to) Call(callback);
                }
                else if (Direction(tween, time, to) > 0) tween.Goto(to - time, true, callbacks);
            }
        }

        /// <summary>-1 if the nested tween must go back to match the timeline at to, 1 forward, 0 if it is there.</summary>
        static int Direction(Tween t, float start, float to)
        {
            if (!t.m_Active) return 0;
            if (!t.m_Started) return to >= start ? 1 : 0;
            float total = t.Total, target = Math.Max(0, Math.Min(to - start, total));
            bool complete = total <= 0 ? to >= start : target >= total;
            if (target < t.m_Position || target == t.m_Position && t.m_Complete && !complete) return -1;
            return target > t.m_Position || complete && !t.m_Complete ? 1 : 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            t.m_AutoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            // The loop count here changes Total even on a tween that has already started, so a
            // running tween can grow or shrink its end. DOTween ignores SetLoops once a tween has
            // started.
            t.m_Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.m_LoopType = loopType;
            return t.SetLoops(loops);
        }

        /// <summary>Every ease runs linear.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.m_Delay = delay;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnComplete = action;
            return t;
        }

        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnRewind = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnStepComplete = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnPlay = action;
            return t;
        }

        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnPause = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_OnUpdate = action;
            return t;
        }
    }

    /// <summary>Control of one tween; a null or killed tween is left alone.</summary>
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.m_Active || t.m_Playing) return t;
            if (t.m_Backwards ? t.m_Position <= 0 && !t.m_Complete : t.m_Complete) return t;
            t.m_Playing = true;
            t.m_PlayDue = false;
            Tween.Call(t.m_OnPlay);
            return t;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t == null || !t.m_Active) return t;
            t.m_PlayDue = false;
            if (!t.m_Playing) return t;
            t.m_Playing = false;
            Tween.Call(t.m_OnPause);
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null) return;
            t.m_Backwards = false;
            t.Play();
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null) return;
            t.m_Backwards = true;
            t.Play();
        }

        /// <summary>Pauses at the start; fires OnRewind if the tween was away from it.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.m_Active) return;
            t.m_Playing = t.m_PlayDue = false;
            t.m_DelayDone = includeDelay ? 0 : t.m_Delay;
            if (t.m_Started) t.Goto(0, false, false);
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || !t.m_Active) return;
            if (changeDelayTo >= 0) t.m_Delay = changeDelayTo;
            t.Rewind(includeDelay);
            t.PlayForward();
        }

        /// <summary>Jumps to the end (not for endless loops); withCallbacks fires a sequence's inner callbacks on the way.</summary>
        public static void Complete(this Tween t, bool withCallbacks = false)
        {
            if (t == null || !t.m_Active || t.m_Loops < 0 || t.m_Complete) return;
            t.m_DelayDone = t.m_Delay;
            t.m_PlayDue = false;
            t.Goto(t.Total, true, withCallbacks);
            if (!t.m_Active || !t.m_Complete) return;
            if (t.m_AutoKill) t.Kill();
            else t.m_Playing = false;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.m_Active) return;
            if (complete) t.Complete();
            t.m_Active = false;
            DOTween.Remove(t);
        }

        public static bool IsPlaying(this Tween t) { return t != null && t.m_Active && t.m_Playing; }

        public static bool IsBackwards(this Tween t) { return t != null && t.m_Backwards; }
    }
}
