// Stand-in for DOTween (DG.Tweening): tweens that interpolate over the engine stand-in's frames, with the eases the code names.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine, InOutSine, OutQuad, InBounce, OutBounce }
    public enum LoopType { Restart, Yoyo }
    public enum LogBehaviour { ErrorsOnly }

    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Frame += Update;
            Engine.Resetting += tweens.Clear;
        }

        // Recycling, safe mode and logging are fixed here: no recycling, safe mode on.
        public static void Init() { }
        public static void Init(bool recycleAllByDefault, bool useSafeMode, LogBehaviour logBehaviour) { }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new TweenerCore<int>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return new TweenerCore<Vector3>(getter, setter, endValue, duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t),
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }

        public static Sequence Sequence() { return new Sequence(); }

        internal static void Add(Tween t) { tweens.Add(t); }
        internal static void Remove(Tween t) { tweens.Remove(t); }
        internal static int Kill(UnityEngine.Object target) { return tweens.RemoveAll(t => (object)t.target == target); }

        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.inSequence || !tweens.Contains(t)) continue;
                bool done;
                try
                {
                    // Safe mode: a tween whose target was destroyed is dropped.
                    if (t.TargetGone) { tweens.Remove(t); continue; }
                    done = t.Update(dt);
                }
                catch (Exception e)
                {
                    Debug.Log("DOTween: tween dropped: " + e.Message);
                    tweens.Remove(t);
                    continue;
                }
                if (done)
                {
                    tweens.Remove(t);
                    if (t.onComplete != null) t.onComplete();
                }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                default: return t * (2 - t); // OutQuad
            }
        }

        // Four parabolic arcs of decreasing height, touching 1 at t = 1/2.75, 2/2.75, 2.5/2.75 and 1.
        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    public abstract class Tween
    {
        internal float duration, delay;
        internal double delayLeft, elapsed; // double: sixty frames of 1/60 s add up to a full second
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool playing = true, started, relative, from, inSequence;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        internal Tween() { DOTween.Add(this); }

        internal virtual bool TargetGone { get { return (object)target != null && target == null; } }
        internal abstract void Startup();
        internal abstract void Apply(float t);

        /// <summary>The whole length, loops included (infinite with -1 loops).</summary>
        public float Duration() { return loops < 0 ? float.PositiveInfinity : duration * loops; }

        // Advances a top-level tween; true when it has completed.
        internal bool Update(double dt)
        {
            if (!playing) return false;
            if (delayLeft > 0)
            {
                delayLeft -= dt;
                if (delayLeft > 0) return false;
                dt = -delayLeft;
                delayLeft = 0;
            }
            elapsed += dt;
            return Goto(elapsed);
        }

        // Puts the tween at a time after its delay; true when that is past its end.
        internal bool Goto(double pos)
        {
            if (!started) { started = true; Startup(); }
            bool complete = loops >= 0 && pos >= (double)duration * loops;
            int loop;
            float t;
            if (complete || duration <= 0) { loop = Math.Max(loops, 1) - 1; t = 1; }
            else { loop = (int)(pos / duration); t = (float)((pos - (double)loop * duration) / duration); }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(t);
            return complete;
        }
    }

    public abstract class Tweener : Tween { }

    // One value of type T between a start (read when the tween starts) and an end.
    sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, T> add;
        T start, end;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            this.getter = getter; this.setter = setter; this.end = end; this.duration = duration; this.lerp = lerp; this.add = add;
        }

        internal override void Startup()
        {
            start = getter();
            if (relative) end = add(start, end);
            if (from) { T s = start; start = end; end = s; }
        }

        internal override void Apply(float t) { setter(lerp(start, end, DOTween.Evaluate(ease, t))); }
    }

    public sealed class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        float lastStart;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastStart, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Remove(t);
            t.inSequence = true;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            lastStart = atPosition;
            duration = Math.Max(duration, atPosition + t.delay + t.duration * Math.Max(t.loops, 1));
            return this;
        }

        internal override void Startup() { }

        internal override void Apply(float t)
        {
            float pos = DOTween.Evaluate(ease, t) * duration;
            foreach (var item in items)
            {
                Tween child = item.Value;
                float p = pos - item.Key - child.delay;
                if ((p < 0 && !child.started) || child.TargetGone) continue;
                child.Goto(Math.Min(Math.Max(p, 0), child.duration * Math.Max(child.loops, 1)));
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        // A finished tween is always dropped: nothing in the code restarts one.
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; t.delayLeft = delay; return t; }
        // The engine stand-in has no time scale, so scaled and unscaled time are the same.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return t; }
        public static T From<T>(this T t) where T : Tweener { t.from = true; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener On(Tweener t, UnityEngine.Object target) { t.target = target; return t; }

        // Stops the tweens of that target where they are; completing them first is not used.
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target); }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return On(DOTween.To(() => target.position, v => target.position = v, endValue, duration), target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.position.x, x => { Vector3 p = target.position; target.position = new Vector3(x, p.y, p.z); }, endValue, duration), target);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.position.y, y => { Vector3 p = target.position; target.position = new Vector3(p.x, y, p.z); }, endValue, duration), target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.localPosition.y, y => { Vector3 p = target.localPosition; target.localPosition = new Vector3(p.x, y, p.z); }, endValue, duration), target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return On(DOTween.To(() => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v.x, v.y, v.z), endValue, duration), target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration), target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return On(DOTween.To(() => target.localScale.y, y => { Vector3 s = target.localScale; target.localScale = new Vector3(s.x, y, s.z); }, endValue, duration), target);
        }
    }
}
