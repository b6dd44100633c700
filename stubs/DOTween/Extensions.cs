// Stands in for DOTween's shortcut and settings extension methods.
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener Make<T>(Component target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            TweenerCore<T> t = new TweenerCore<T>(getter, setter, endValue, duration, lerp);
            t.target = target;
            return t;
        }

        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v; }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.anchoredPosition, x => target.anchoredPosition = snapping ? new Vector2((float)Math.Round(x.x), (float)Math.Round(x.y)) : x, endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            return Make(target, () => target.color, x => target.color = x, endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOColor(this Text target, Color endValue, float duration)
        {
            return Make(target, () => target.color, x => target.color = x, endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position, x => target.position = Snap(x, snapping), endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = snapping ? (float)Math.Round(x) : x;
                target.position = p;
            }, endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, x => target.localScale = x, endValue, duration, TweenRunner.Lerp);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenRunner.ForTarget(target, t => { t.Kill(complete); return true; });
        }

        public static int DOPause(this Component target)
        {
            return TweenRunner.ForTarget(target, t => { bool was = t.isPlaying; t.isPlaying = false; return was; });
        }

        public static int DOPlay(this Component target)
        {
            return TweenRunner.ForTarget(target, t => { bool was = t.isPlaying; t.isPlaying = true; return !was; });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t, null); return s; }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t, null); return s; }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.Add(s.duration, null, callback); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Here it only resumes play because the stub has no backward playback, whereas DOTween's
        /// PlayForward also makes a tween that runs backwards run forwards.
        /// </summary>
        public static void PlayForward(this Tween t) { t.isPlaying = true; }
    }
}
