// Stands in for DOTween's tween types (Tween, Tweener, Sequence, Ease, LoopType, callbacks).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only four eases exist in this stub, with OutQuad as the default as in DOTween, whose Ease
    /// also has many others such as InOutSine or OutBounce.
    /// </summary>
    public enum Ease { Linear, OutQuad, InCubic, OutCubic }

    /// <summary>
    /// Incremental, which DOTween's LoopType also offers, is missing here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, delayElapsed, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, isSequenced, started, completed;
        internal bool active = true, isPlaying = true;
        internal TweenCallback onComplete;

        internal Tween() { TweenRunner.Add(this); }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * Math.Max(loops, 1); } }

        internal abstract void Startup();
        internal abstract void ApplyAt(int loop, float local);

        internal void Goto(float p)
        {
            if (!started) { started = true; Startup(); }
            bool end = p >= FullDuration;
            position = end ? FullDuration : p;
            int loop = 0;
            float local = 0f;
            if (end) { loop = Math.Max(loops, 1) - 1; local = duration; }
            else if (duration > 0f) { loop = (int)(p / duration); local = p - loop * duration; }
            bool back = loopType == LoopType.Yoyo && (loop & 1) == 1;
            ApplyAt(loop, back ? duration - local : local);
            if (!active) return;
            if (end && !completed) { completed = true; TweenRunner.Fire(onComplete); }
            else if (!end) completed = false;
        }

        internal void Advance(float dt)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            Goto(position + dt);
            if (completed) active = false;
        }

        internal void Kill(bool complete)
        {
            if (complete && active && !completed && loops >= 0) Goto(FullDuration);
            active = false;
        }

        internal bool TargetGone { get { return target is UnityEngine.Object o && o == null; } }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                default: return t * (2f - t);
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly T endValue;
        T startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(duration, 0f);
            this.lerp = lerp;
        }

        internal override void Startup() { startValue = getter(); }

        internal override void ApplyAt(int loop, float local)
        {
            float t = duration > 0f ? local / duration : 1f;
            setter(lerp(startValue, endValue, Evaluate(ease, t)));
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { internal float at; internal Tween tween; internal TweenCallback callback; }

        readonly List<Item> items = new List<Item>();
        float last;
        int lastLoop;
        bool fresh = true;

        internal Sequence() { }

        internal void Add(float at, Tween t, TweenCallback callback)
        {
            if (t != null)
            {
                TweenRunner.Remove(t);
                t.isSequenced = true;
                at += t.delay;
                t.delay = 0f;
                duration = Math.Max(duration, at + t.FullDuration);
            }
            else duration = Math.Max(duration, at);
            int i = items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, new Item { at = at, tween = t, callback = callback });
        }

        internal override void Startup() { }

        internal override void ApplyAt(int loop, float local)
        {
            if (loop != lastLoop)
            {
                bool wasBack = loopType == LoopType.Yoyo && (lastLoop & 1) == 1;
                Run(last, wasBack ? 0f : duration);
                if (!active) return;
                lastLoop = loop;
                if (loopType == LoopType.Restart)
                {
                    for (int i = items.Count - 1; i >= 0; i--)
                        if (items[i].tween != null && items[i].tween.started) Drive(items[i].tween, 0f);
                    last = 0f;
                    fresh = true;
                }
            }
            Run(last, local);
        }

        void Run(float from, float to)
        {
            if (to >= from)
            {
                foreach (Item item in items.ToArray())
                {
                    if (!active) return;
                    if (item.callback != null)
                    {
                        if ((item.at > from || (fresh && item.at == from)) && item.at <= to) TweenRunner.Fire(item.callback);
                    }
                    else if (to >= item.at) Drive(item.tween, to - item.at);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                    if (items[i].tween != null && items[i].tween.started && from > items[i].at) Drive(items[i].tween, Math.Max(to - items[i].at, 0f));
            }
            fresh = false;
            last = to;
        }

        static void Drive(Tween t, float p)
        {
            if (!t.active) return;
            if (t.TargetGone) { t.active = false; return; }
            p = Math.Min(p, t.FullDuration);
            if (t.started && p == t.position) return;
            try { t.Goto(p); }
            catch (Exception e) { t.active = false; UnityEngine.Debug.LogError(e); }
        }
    }
}
