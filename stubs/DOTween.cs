// Stand-in for DOTween: tweens and sequences advance with the frame loop (Engine.Frame), take
// their start values when they begin, leave their end values and fire callbacks at their time.
// Easing is linear. A tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Unset, Linear, InOutSine, InOutQuad, InCubic, OutCubic, InExpo, OutExpo }
    public enum LoopType { Restart, Yoyo }
    public enum RotateMode { Fast, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool begun;
        internal bool ticked;
        internal TweenCallback onComplete;
        internal UnityEngine.Object target;

        internal bool TargetGone => target is not null && target == null;

        /// <summary>Moves to a time; true once the tween (all its loops) is over.</summary>
        internal abstract bool Seek(float time);
    }

    public class Tweener : Tween
    {
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        internal override bool Seek(float time)
        {
            if (!begun) { begun = true; apply = begin(); }
            if (duration <= 0) { apply(1); return true; }
            int loop = (int)(time / duration);
            bool over = loops >= 0 && loop >= loops;
            float p = over ? 1 : time / duration - loop;
            if (loopType == LoopType.Yoyo && (over ? (loops - 1) % 2 == 1 : loop % 2 == 1)) p = 1 - p;
            apply(p);
            return over;
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween, bool[] done)> items = new();
        readonly List<(float at, TweenCallback callback, bool[] fired)> callbacks = new();

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.running.Remove(t);
            items.Add((atPosition, t, new bool[1]));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }
        public Sequence Append(Tween t) => Insert(duration, t);
        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            callbacks.Add((atPosition, callback, new bool[1]));
            duration = Math.Max(duration, atPosition);
            return this;
        }
        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        internal override bool Seek(float time)
        {
            foreach (var (at, tween, done) in items.Where(i => time >= i.at && !i.done[0] && !i.tween.TargetGone).ToList())
                done[0] = tween.Seek(Math.Min(time - at, tween.duration));
            foreach (var c in callbacks.Where(c => time >= c.at && !c.fired[0]).ToList())
            {
                c.fired[0] = true;
                c.callback();
            }
            return time >= duration;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T t) where T : Tween
        {
            running.Add(t);
            return t;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var t in running.ToList())
            {
                if (!running.Contains(t)) continue;
                if (t.TargetGone) { running.Remove(t); continue; }
                t.elapsed += t.ticked ? deltaTime : 0;
                t.ticked = true;
                bool over;
                try { over = t.Seek(t.elapsed); }
                catch (Exception e) { Debug.LogException(e); over = true; }
                if (!over) continue;
                running.Remove(t);
                try { t.onComplete?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> begin) =>
            Add(new Tweener(target, duration, begin));
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored and every tween runs linearly, unlike DOTween, whose default ease is
        /// OutQuad.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
        public static T Play<T>(this T t) where T : Tween => t;
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end) =>
            DOTween.To(target, duration, () =>
            {
                var from = get();
                var to = end(from);
                return p => set(Vector3.Lerp(from, to, p));
            });

        static Tweener Float(UnityEngine.Object target, float duration, Func<float> get, Action<float> set, float to) =>
            DOTween.To(target, duration, () =>
            {
                var from = get();
                return p => set(Mathf.Lerp(from, to, p));
            });

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.position, v => t.position = v, _ => endValue);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration) =>
            Float(t, duration, () => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration) =>
            Float(t, duration, () => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration) =>
            Float(t, duration, () => t.localPosition.x, x => t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z), endValue);

        /// <summary>
        /// Returns a Tweener and takes no snapping argument, unlike DOTween, whose DOJump returns a
        /// Sequence.
        /// </summary>
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) =>
            DOTween.To(t, duration, () =>
            {
                var from = t.position;
                return p =>
                {
                    float hop = p * numJumps % 1;
                    t.position = Vector3.Lerp(from, endValue, p) + new Vector3(0, p < 1 ? jumpPower * 4 * hop * (1 - hop) : 0, 0);
                };
            });

        /// <summary>
        /// Fast lerps the Euler angles, so a turn from 350 to 10 goes through 340 degrees, unlike
        /// DOTween's Fast, which takes the shortest way.
        /// </summary>
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Vector(t, duration, () => t.eulerAngles, v => t.eulerAngles = v, from => mode == RotateMode.Fast ? endValue : from + endValue);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            Vector(t, duration, () => t.localEulerAngles, v => t.localEulerAngles = v, from => mode == RotateMode.Fast ? endValue : from + endValue);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            Vector(t, duration, () => t.localScale, v => t.localScale = v, _ => endValue);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) =>
            Float(t, duration, () => t.localScale.x, x => t.localScale = new Vector3(x, t.localScale.y, t.localScale.z), endValue);

        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration) =>
            Float(t, duration, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), endValue);

        public static Tweener DOFade(this CanvasGroup g, float endValue, float duration) =>
            Float(g, duration, () => g.alpha, a => g.alpha = a, endValue);
        public static Tweener DOFade(this Material m, float endValue, float duration) =>
            Float(m, duration, () => m.color.a, a => m.color = new Color(m.color.r, m.color.g, m.color.b, a), endValue);
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public enum TweenType { Tweener, Sequence }
}

namespace DG.Tweening.Plugins.Options
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public struct FloatOptions { }
}
