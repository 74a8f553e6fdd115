// Replacement for DOTween (DG.Tweening): DOTween.To, the settings and control
// extensions (SetEase, SetLoops, SetDelay, OnComplete, OnUpdate, OnKill, Kill) and the runner that
// advances every tween once a frame with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new ValueTweener<float>(null, getter, setter, endValue, duration, Mathf.LerpUnclamped);
    }

    internal static class Tweens
    {
        static readonly List<Tween> active = new List<Tween>();
        static Runner runner;

        internal sealed class Runner : MonoBehaviour
        {
            /// <summary>
            /// Tweens here always advance on scaled Time.deltaTime, whereas DOTween can also run a
            /// tween on unscaled time.
            /// </summary>
            void Update() => Tweens.Update(Time.deltaTime);
        }

        internal static void Add(Tween t)
        {
            active.Add(t);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<Runner>();
            }
        }

        static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
                if (!t.killed) t.Step(dt);
            active.RemoveAll(t => t.killed);
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in active.ToArray())
            {
                if (t.killed || !ReferenceEquals(t.target, target)) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        // loops -1 means forever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t != null) t.Kill(complete); }
    }
}
