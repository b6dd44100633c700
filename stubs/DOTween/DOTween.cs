// Stands in for DOTween's static entry point and its update loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        /// <summary>
        /// Only a Color overload of To exists in this stub, whereas DOTween's own To also has
        /// overloads for float, int, vectors and other types.
        /// </summary>
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color>(getter, setter, endValue, duration, TweenRunner.Lerp);
        }
    }

    internal static class TweenRunner
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t) { tweens.Add(t); }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        internal static void Tick(float scaledDelta, float unscaledDelta)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.isPlaying || t.isSequenced) continue;
                if (t.TargetGone) { t.active = false; continue; }
                try { t.Advance(t.isIndependentUpdate ? unscaledDelta : scaledDelta); }
                catch (Exception e) { t.active = false; UnityEngine.Debug.LogError(e); }
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static int ForTarget(object target, Func<Tween, bool> action)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
                if (t.active && ReferenceEquals(t.target, target) && action(t)) count++;
            return count;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { UnityEngine.Debug.LogError(e); }
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t)); }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t)); }

        internal static Color Lerp(Color a, Color b, float t) { return new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t)); }
    }
}
