// Stand-in for DOTween (DG.Tweening): tweens advance with the player's game time (StandIn.Player
// raises TweenStep once a frame) and reach exactly their end values; sequences (Append, Join,
// AppendInterval, AppendCallback), OnComplete, loops (Restart and Yoyo, -1 = endless), eases, ids,
// Kill and IsPlaying. Only the members the game's scripts call. A tween plays on its own from its
// creation unless it is put into a sequence, which then owns it; its start value is read on its
// first step. A tween whose target was destroyed is killed rather than throwing, and an error inside
// a callback ends the callback and is logged, not thrown (DOTween's safe mode).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutSine, OutBounce, OutElastic }

    public enum LoopType { Restart, Yoyo }

    /// <summary>Fixed runs on the same (scaled) frame time as Normal here.</summary>
    public enum UpdateType { Normal, Fixed }

    /// <summary>A tween or a sequence: its timeline, loops, ease, id and completion callback.</summary>
    public abstract class Tween
    {
        internal const double EPS = 1e-5;
        static long s_lNextPassToken;

        /// <summary>Free id, matched by DOTween.Kill(id).</summary>
        public object id;

        internal UnityEngine.Object m_pTarget;      // the transform of a shortcut tween; null for DOTween.To and sequences
        internal Sequence m_pParent;                 // the owning sequence, or null for a playing root
        internal Ease m_eEase;
        internal int m_iLoops = 1;                   // -1 = endless
        internal LoopType m_eLoopType = LoopType.Restart;
        internal UpdateType m_eUpdateType = UpdateType.Normal;
        internal bool m_isIndependentUpdate;
        internal Action m_pOnComplete;

        internal bool m_isActive = true;             // root: in the manager's list
        internal bool m_isKilled;
        internal bool m_isComplete;                  // root: reached the end of its last loop
        internal bool m_isStarted;
        internal bool m_isAtEnd;
        internal double m_dElapsed;                  // time into the whole tween, loops included
        internal int m_iPass;                        // the loop being played
        internal long m_lPassToken;                  // changes with every pass (callbacks fire once per pass)

        internal Tween(Ease defaultEase)
        {
            m_eEase = defaultEase;
            m_lPassToken = ++s_lNextPassToken;
            TweenManager.Add(this);
        }

        /// <summary>True from creation until the tween is killed or completes.</summary>
        public bool IsPlaying() { return !m_isKilled && !m_isComplete && (m_pParent != null || m_isActive); }

        /// <summary>Stops the tween where it is; with complete, it first goes to its end (callbacks included).</summary>
        internal void KillTween(bool complete)
        {
            if (m_isKilled) return;
            if (complete && m_pParent == null && !m_isComplete && m_iLoops >= 0)
            {
                GotoElapsed(FullDuration, true);
                if (m_isKilled) return;
            }
            MarkKilled();
        }

        internal virtual void MarkKilled()
        {
            m_isKilled = true;
            m_isActive = false;
        }

        internal Tween Root { get { Tween t = this; while (t.m_pParent != null) t = t.m_pParent; return t; } }
        internal bool Stopped { get { return Root.m_isKilled; } }

        /// <summary>The length of one loop.</summary>
        internal abstract double Duration { get; }

        internal double FullDuration
        {
            get
            {
                double d = Duration;
                if (d <= 0) return 0;
                return m_iLoops < 0 ? double.PositiveInfinity : d * m_iLoops;
            }
        }

        /// <summary>Reads the start values (tweeners). False when the tween could not start and was killed.</summary>
        internal virtual bool Startup() { return true; }

        /// <summary>Puts this loop's playhead at pos (0..Duration, already eased), playing forward or back.</summary>
        internal abstract void Seek(double pos, bool forward, bool callbacks);

        /// <summary>For a Restart loop: brings the content back to its start before the next pass.</summary>
        internal virtual void RewindContent() { }

        /// <summary>Back to before the first pass (a looping parent sequence restarting).</summary>
        internal virtual void RewindAll()
        {
            RewindContent();
            m_iPass = 0;
            m_lPassToken = ++s_lNextPassToken;
            m_isAtEnd = false;
            m_dElapsed = -1;
        }

        internal static bool IsGone(UnityEngine.Object o) { return !ReferenceEquals(o, null) && o == null; }

        /// <summary>Called once a frame for a playing root tween.</summary>
        internal void Update(float dt)
        {
            if (!m_isActive || m_isKilled || m_isComplete) return;
            if (IsGone(m_pTarget)) { MarkKilled(); return; }
            double full = FullDuration;
            double e = (m_isStarted ? m_dElapsed : 0) + dt;
            if (!double.IsInfinity(full) && e + EPS >= full) e = full;
            GotoElapsed(e, true);
            if (m_isComplete) m_isActive = false;
        }

        /// <summary>Moves the whole tween (loops included) to time e, fires what it passes.</summary>
        internal void GotoElapsed(double e, bool callbacks)
        {
            if (!m_isStarted)
            {
                m_isStarted = true;
                m_iPass = 0;
                if (!Startup()) return;
            }
            double d = Duration;
            double full = FullDuration;
            if (e < 0) e = 0;
            if (e > full) e = full;

            int pass;
            double local;
            if (d <= 0) { pass = 0; local = 0; }
            else
            {
                double p = Math.Floor((e + EPS) / d);
                if (m_iLoops >= 0 && p >= m_iLoops) { pass = m_iLoops - 1; local = d; }
                else
                {
                    pass = p > int.MaxValue - 1 ? int.MaxValue - 1 : (int)p;
                    local = e - pass * d;
                    if (local < 0) local = 0;
                }
            }

            if (pass > m_iPass)
            {
                while (m_iPass < pass)
                {
                    SeekPass(m_iPass, d, d, callbacks);      // finish the pass being played
                    if (Stopped) return;
                    m_iPass++;
                    m_lPassToken = ++s_lNextPassToken;
                    if (m_eLoopType == LoopType.Restart) RewindContent();
                }
            }
            else m_iPass = pass;

            SeekPass(pass, local, d, callbacks);
            if (Stopped) return;
            m_dElapsed = e;

            if (e >= full)
            {
                if (!m_isAtEnd)
                {
                    m_isAtEnd = true;
                    if (m_pParent == null) m_isComplete = true;
                    if (callbacks) Fire(m_pOnComplete);
                }
            }
            else m_isAtEnd = false;
        }

        void SeekPass(int pass, double local, double d, bool callbacks)
        {
            bool back = m_eLoopType == LoopType.Yoyo && (pass & 1) == 1;
            double pos = back ? d - local : local;
            double eased;
            if (d <= 0) eased = d;
            else if (pos >= d) eased = d;
            else if (pos <= 0) eased = 0;
            else eased = EaseFunctions.Evaluate(m_eEase, (float)(pos / d)) * d;
            Seek(eased, !back, callbacks);
        }

        /// <summary>An error inside a callback ends it and is logged (DOTween's safe mode): a destroyed object's callback ends.</summary>
        internal static void Fire(Action callback)
        {
            try { if (callback != null) callback(); }
            catch (Exception e) { Debug.Log("DOTween: an error inside a tween callback was taken care of: " + e.GetType().Name + ": " + e.Message); }
        }

        /// <summary>A getter or setter threw (DOTween's safe mode): the tween is killed and a message logged.</summary>
        internal void Fail(Exception e)
        {
            Debug.Log("DOTween: a tween was killed because its value could not be read or set: " + e.GetType().Name + ": " + e.Message);
            Root.MarkKilled();
        }
    }

    /// <summary>A tween of one value from its start (read on the first step) to an end value.</summary>
    public class Tweener : Tween
    {
        readonly double m_dDuration;
        readonly TweenValue m_pValue;
        internal bool m_isRelative;

        internal Tweener(TweenValue value, float duration, UnityEngine.Object target) : base(Ease.OutQuad)
        {
            m_pValue = value;
            m_dDuration = float.IsNaN(duration) || duration < 0 ? 0 : duration;
            m_pTarget = target;
        }

        internal override double Duration { get { return m_dDuration; } }

        internal override bool Startup()
        {
            if (IsGone(m_pTarget)) { Root.MarkKilled(); return false; }
            try { m_pValue.Startup(m_isRelative); }
            catch (Exception e) { Fail(e); return false; }
            return true;
        }

        internal override void Seek(double pos, bool forward, bool callbacks)
        {
            if (IsGone(m_pTarget)) { Root.MarkKilled(); return; }
            float v;
            int at;
            if (m_dDuration <= 0 || pos >= m_dDuration) { v = 1; at = 1; }
            else if (pos <= 0) { v = 0; at = -1; }
            else { v = (float)(pos / m_dDuration); at = 0; }
            try { m_pValue.Apply(v, at); }
            catch (Exception e) { Fail(e); }
        }

        internal override void RewindAll()
        {
            if (m_isStarted) Seek(0, false, false);
            base.RewindAll();
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks, played as one tween.</summary>
    public class Sequence : Tween
    {
        sealed class Item
        {
            public double m_dTime;
            public double m_dSpan;
            public int m_iOrder;
            public Tween m_pTween;
            public Action m_pCallback;
            public long m_lFiredToken;
        }

        readonly List<Item> m_lItems = new List<Item>();
        double m_dDuration;
        double m_dLastInsertTime;
        int m_iOrder;
        bool m_isSorted = true;

        internal Sequence() : base(Ease.Linear) { }

        internal override double Duration { get { return m_dDuration; } }

        /// <summary>Adds the tween at the end of the timeline; the sequence now plays it.</summary>
        public Sequence Append(Tween t) { return Add(t, m_dDuration); }

        /// <summary>Adds the tween at the same time as the last tween appended or joined.</summary>
        public Sequence Join(Tween t) { return Add(t, m_dLastInsertTime); }

        public Sequence AppendInterval(float interval)
        {
            if (!float.IsNaN(interval) && interval > 0) m_dDuration += interval;
            return this;
        }

        /// <summary>Calls back when the playhead passes the current end of the timeline (once per pass).</summary>
        public Sequence AppendCallback(Action callback)
        {
            if (callback == null) return this;
            AddItem(new Item { m_dTime = m_dDuration, m_pCallback = callback, m_lFiredToken = -1 });
            return this;
        }

        Sequence Add(Tween t, double time)
        {
            if (t == null || t.m_isKilled || t.m_pParent != null || t == this || t.m_isStarted) return this;
            t.m_pParent = this;
            t.m_isActive = false;
            TweenManager.Remove(t);
            double span = t.m_iLoops < 0 ? t.Duration : t.FullDuration;
            if (span < 0 || double.IsNaN(span)) span = 0;
            AddItem(new Item { m_dTime = time, m_dSpan = span, m_pTween = t });
            m_dLastInsertTime = time;
            if (time + span > m_dDuration) m_dDuration = time + span;
            return this;
        }

        void AddItem(Item item)
        {
            item.m_iOrder = m_iOrder++;
            if (m_lItems.Count > 0 && m_lItems[m_lItems.Count - 1].m_dTime > item.m_dTime) m_isSorted = false;
            m_lItems.Add(item);
        }

        void Sort()
        {
            if (m_isSorted) return;
            m_lItems.Sort((a, b) => a.m_dTime != b.m_dTime ? a.m_dTime.CompareTo(b.m_dTime) : a.m_iOrder.CompareTo(b.m_iOrder));
            m_isSorted = true;
        }

        internal override void Seek(double pos, bool forward, bool callbacks)
        {
            Sort();
            Item[] items = m_lItems.ToArray();
            int n = items.Length;
            for (int k = 0; k < n; k++)
            {
                Item it = items[forward ? k : n - 1 - k];
                if (it.m_pCallback != null)
                {
                    bool passed = forward ? it.m_dTime <= pos + EPS : it.m_dTime >= pos - EPS;
                    if (callbacks && passed && it.m_lFiredToken != m_lPassToken)
                    {
                        it.m_lFiredToken = m_lPassToken;
                        Fire(it.m_pCallback);
                        if (Stopped) return;
                    }
                    continue;
                }
                Tween t = it.m_pTween;
                if (t.m_isKilled) continue;
                if (!t.m_isStarted && !(forward && pos + EPS >= it.m_dTime)) continue;
                double local = pos - it.m_dTime;
                if (local < 0) local = 0;
                if (local > it.m_dSpan) local = it.m_dSpan;
                if (t.m_isStarted && local == t.m_dElapsed) continue;
                t.GotoElapsed(local, callbacks);
                if (Stopped) return;
            }
        }

        internal override void RewindContent()
        {
            Sort();
            for (int k = m_lItems.Count - 1; k >= 0; k--)
            {
                Tween t = m_lItems[k].m_pTween;
                if (t != null && t.m_isStarted && !t.m_isKilled) t.RewindAll();
            }
        }

        internal override void MarkKilled()
        {
            base.MarkKilled();
            foreach (Item it in m_lItems)
                if (it.m_pTween != null && !it.m_pTween.m_isKilled) it.m_pTween.MarkKilled();
        }
    }

    /// <summary>The value a tweener drives: read at start, set from the eased progress.</summary>
    internal abstract class TweenValue
    {
        /// <summary>Reads the start value; relative makes the end value an offset from it.</summary>
        public abstract void Startup(bool relative);
        /// <summary>Sets the value at progress t (0..1, not yet eased); at is -1 at the start, 1 at the end.</summary>
        public abstract void Apply(float t, int at);
        public Tween m_pOwner;
        protected float Eased(float t) { return EaseFunctions.Evaluate(m_pOwner.m_eEase, t); }
    }

    internal sealed class FloatValue : TweenValue
    {
        readonly Func<float> m_pGetter; readonly Action<float> m_pSetter; float m_fStart, m_fEnd;
        public FloatValue(Func<float> getter, Action<float> setter, float end) { m_pGetter = getter; m_pSetter = setter; m_fEnd = end; }
        public override void Startup(bool relative) { m_fStart = m_pGetter(); if (relative) m_fEnd += m_fStart; }
        public override void Apply(float t, int at)
        {
            m_pSetter(at > 0 ? m_fEnd : at < 0 ? m_fStart : m_fStart + (m_fEnd - m_fStart) * Eased(t));
        }
    }

    internal sealed class IntValue : TweenValue
    {
        readonly Func<int> m_pGetter; readonly Action<int> m_pSetter; int m_iStart, m_iEnd;
        public IntValue(Func<int> getter, Action<int> setter, int end) { m_pGetter = getter; m_pSetter = setter; m_iEnd = end; }
        public override void Startup(bool relative) { m_iStart = m_pGetter(); if (relative) m_iEnd += m_iStart; }
        public override void Apply(float t, int at)
        {
            m_pSetter(at > 0 ? m_iEnd : at < 0 ? m_iStart : (int)Math.Round(m_iStart + (m_iEnd - m_iStart) * (double)Eased(t)));
        }
    }

    internal sealed class Vector3Value : TweenValue
    {
        readonly Func<Vector3> m_pGetter; readonly Action<Vector3> m_pSetter; Vector3 m_vStart, m_vEnd;
        public Vector3Value(Func<Vector3> getter, Action<Vector3> setter, Vector3 end) { m_pGetter = getter; m_pSetter = setter; m_vEnd = end; }
        public override void Startup(bool relative) { m_vStart = m_pGetter(); if (relative) m_vEnd += m_vStart; }
        public override void Apply(float t, int at)
        {
            m_pSetter(at > 0 ? m_vEnd : at < 0 ? m_vStart : Vector3.LerpUnclamped(m_vStart, m_vEnd, Eased(t)));
        }
    }

    /// <summary>Euler angles, turning each axis the short way round (DOTween's default rotate mode).</summary>
    internal sealed class EulerValue : TweenValue
    {
        readonly Transform m_pTrans; Vector3 m_vStart, m_vEnd, m_vChange;
        public EulerValue(Transform trans, Vector3 end) { m_pTrans = trans; m_vEnd = end; }
        static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f) delta -= 360f;
            else if (delta <= -180f) delta += 360f;
            return delta;
        }
        public override void Startup(bool relative)
        {
            m_vStart = m_pTrans.localEulerAngles;
            if (relative) { m_vChange = m_vEnd; m_vEnd = m_vStart + m_vEnd; }
            else m_vChange = new Vector3(Shortest(m_vEnd.x - m_vStart.x), Shortest(m_vEnd.y - m_vStart.y), Shortest(m_vEnd.z - m_vStart.z));
        }
        public override void Apply(float t, int at)
        {
            m_pTrans.localEulerAngles = at > 0 ? m_vEnd : at < 0 ? m_vStart : m_vStart + m_vChange * Eased(t);
        }
    }

    internal static class EaseFunctions
    {
        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.OutElastic:
                    {
                        if (t <= 0f) return 0f;
                        if (t >= 1f) return 1f;
                        const double period = 0.3, s = period / 4;
                        return (float)(Math.Pow(2, -10 * t) * Math.Sin((t - s) * (2 * Math.PI) / period) + 1);
                    }
            }
            return t;
        }

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>The playing root tweens, stepped by the player once a frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> s_lActive = new List<Tween>();

        static TweenManager()
        {
            StandIn.Player.TweenStep += Step;
            StandIn.Player.ResetHooks += KillAll;
        }

        internal static void Add(Tween t) { s_lActive.Add(t); }
        internal static void Remove(Tween t) { s_lActive.Remove(t); }

        static void Step(float deltaTime, float unscaledDeltaTime)
        {
            // Tweens created during this step (in callbacks) start on the next frame.
            foreach (Tween t in s_lActive.ToArray())
            {
                if (!t.m_isActive || t.m_pParent != null) continue;
                t.Update(t.m_isIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
            s_lActive.RemoveAll(t => !t.m_isActive || t.m_pParent != null);
        }

        internal static void KillAll()
        {
            foreach (Tween t in s_lActive.ToArray()) t.MarkKilled();
            s_lActive.Clear();
        }

        /// <summary>Kills the playing root tweens whose id equals, or whose target is, the given object.</summary>
        internal static int Kill(object targetOrId, bool complete)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in s_lActive.ToArray())
            {
                if (!t.m_isActive || t.m_isKilled || t.m_pParent != null) continue;
                if (Equals(t.id, targetOrId) || ReferenceEquals(t.m_pTarget, targetOrId))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }
    }

    public static class DOTween
    {
        /// <summary>A new empty sequence; it plays on its own (an empty one completes on its first step).</summary>
        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make(new FloatValue(getter, setter, endValue), duration, null);
        }

        /// <summary>Whole numbers: each step sets the rounded value.</summary>
        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            return Make(new IntValue(getter, setter, endValue), duration, null);
        }

        /// <summary>Kills the playing tweens with this id (or this target); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) { return TweenManager.Kill(targetOrId, complete); }

        internal static Tweener Make(TweenValue value, float duration, UnityEngine.Object target)
        {
            Tweener t = new Tweener(value, duration, target);
            value.m_pOwner = t;
            return t;
        }
    }

    /// <summary>Calls on a tween that may be null (a tween field not yet made): nothing happens then.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.KillTween(complete); }
    }

    /// <summary>The chained settings; each returns the tween it was called on.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_eEase = ease; return t; }

        /// <summary>loops -1 plays for ever; Yoyo plays every other loop backwards.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t.m_isStarted) return t;
            t.m_iLoops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.m_eLoopType = loopType;
            return t;
        }

        /// <summary>isIndependentUpdate: runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            t.m_eUpdateType = updateType;
            t.m_isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }

        /// <summary>The end value becomes an offset from the start value.</summary>
        public static T SetRelative<T>(this T t) where T : Tweener { if (!t.m_isStarted) t.m_isRelative = true; return t; }

        /// <summary>Called once, at the end of the last loop (not when killed).</summary>
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.m_pOnComplete = action; return t; }

        /// <summary>Tweens play on their own from creation; Play changes nothing for a live tween.</summary>
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    /// <summary>Transform shortcuts: the transform is the tween's target.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(new Vector3Value(() => target.position, v => target.position = v, endValue), duration, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(new Vector3Value(() => target.localPosition, v => target.localPosition = v, endValue), duration, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(new FloatValue(() => target.localPosition.x,
                x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue), duration, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(new FloatValue(() => target.localPosition.y,
                y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue), duration, target);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return DOTween.Make(new FloatValue(() => target.localPosition.z,
                z => { Vector3 p = target.localPosition; p.z = z; target.localPosition = p; }, endValue), duration, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(new Vector3Value(() => target.localScale, v => target.localScale = v, endValue), duration, target);
        }

        /// <summary>Scales all three axes to endValue.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Turns the local Euler angles to endValue, each axis the short way round.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Make(new EulerValue(target, endValue), duration, target);
        }

        /// <summary>Kills the playing tweens that target this transform (not those inside sequences); returns how many.</summary>
        public static int DOKill(this Transform target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }
    }
}
