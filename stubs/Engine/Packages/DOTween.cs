// Stand-in for DOTween (DG.Tweening, Demigiant): linear tweens stepped by Host.FrameTick in scaled time, exact end values, then OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum LoopType { Restart, Yoyo, Incremental }

    public class Tween
    {
        internal Object target;
        internal object id;
        internal float duration, elapsed;
        internal int loops = 1, done;
        internal LoopType loopType;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool killed;

        // Returns true when the tween is over (finished, killed or its target destroyed).
        internal bool Step(float dt)
        {
            if (killed || (!(target is null) && target == null)) return true;
            elapsed += dt;
            while (elapsed >= duration)
            {
                if (loops >= 0 && done + 1 >= loops)
                {
                    apply(Pos(done, 1f));
                    onComplete?.Invoke();
                    return true;
                }
                done++;
                elapsed -= duration;
                if (duration <= 0f) break;
            }
            apply(Pos(done, duration <= 0f ? 1f : elapsed / duration));
            return false;
        }

        float Pos(int cycle, float t) => loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1f - t : t;
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// Kill takes no complete flag here, so it never jumps the tween to its end and fires
        /// OnComplete, as DOTween's Kill(true) does.
        /// </summary>
        public static void Kill(this Tween t) { t.killed = true; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random rnd = new System.Random();

        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(Vector3.one * endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            var from = t.localScale;
            // Progress is linear in this stub, whereas DOTween eases by default (OutQuad) unless
            // SetEase says otherwise.
            return TweenRunner.Add(t, duration, p => t.localScale = Vector3.LerpUnclamped(from, endValue, p));
        }

        // Moves position from where it is through the waypoints at constant speed (straight segments for every PathType).
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var pts = new[] { t.position }.Concat(path).ToArray();
            return TweenRunner.Add(t, duration, p => t.position = PathPoint(pts, p));
        }

        internal static Vector3 PathPoint(Vector3[] pts, float p)
        {
            float total = 0f;
            for (int i = 1; i < pts.Length; i++) total += Vector3.Distance(pts[i - 1], pts[i]);
            if (p >= 1f || total <= 0f) return pts[pts.Length - 1];
            float d = p * total;
            for (int i = 1; i < pts.Length; i++)
            {
                float len = Vector3.Distance(pts[i - 1], pts[i]);
                if (d <= len && len > 0f) return Vector3.LerpUnclamped(pts[i - 1], pts[i], d / len);
                d -= len;
            }
            return pts[pts.Length - 1];
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var from = t.localPosition;
            return TweenRunner.Add(t, duration, p =>
            {
                var v = p >= 1f ? from : from + Shake(strength * (fadeOut ? 1f - p : 1f));
                if (snapping && p < 1f) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
                t.localPosition = v;
            });
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            var from = t.localScale;
            return TweenRunner.Add(t, duration, p => t.localScale = p >= 1f ? from : from + Shake(strength * (fadeOut ? 1f - p : 1f)));
        }

        /// <summary>
        /// Each frame picks a fresh random direction in the XY plane and ignores vibrato and
        /// randomness, which DOTween uses to shape its shake.
        /// </summary>
        static Vector3 Shake(float s)
        {
            double a = rnd.NextDouble() * Math.PI * 2;
            return new Vector3((float)Math.Cos(a) * s, (float)Math.Sin(a) * s, 0f);
        }

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            float from = g.color.a;
            return TweenRunner.Add(g, duration, p =>
            {
                var c = g.color;
                c.a = p >= 1f ? endValue : from + (endValue - from) * p;
                g.color = c;
            });
        }

        public static Tweener DOValue(this Slider s, float endValue, float duration, bool snapping = false)
        {
            float from = s.value;
            return TweenRunner.Add(s, duration, p => s.value = p >= 1f ? endValue : from + (endValue - from) * p);
        }
    }
}

namespace DG.Tweening.Core
{
    // Holds the running tweens (DOTween, iTween) and steps them once per frame.
    public static class TweenRunner
    {
        static readonly List<Tween> running = new List<Tween>();

        public static Tweener Add(Object target, float duration, Action<float> apply, object id = null)
        {
            var t = new Tweener { target = target, duration = duration, apply = apply, id = id };
            running.Add(t);
            Host.FrameTick -= Tick;
            Host.FrameTick += Tick;
            return t;
        }

        // Kills the target's tweens that have the given id.
        public static void Kill(object target, object id)
        {
            foreach (var t in running)
                if (ReferenceEquals(t.target, target) && id.Equals(t.id)) t.Kill();
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (var t in running.ToArray())
            {
                try { if (t.Step(dt)) running.Remove(t); }
                catch (Exception e) { running.Remove(t); Debug.LogException(e); }
            }
        }
    }
}
