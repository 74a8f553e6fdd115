// Replacement for DOTween (DG.Tweening): Tween, Tweener, Ease, LoopType and the callbacks.
// Tweens advance with the Unity stand-in's frame loop (a hidden runner MonoBehaviour), really change
// their target's values, and fire OnUpdate, OnComplete and OnKill.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Tweens are registered through Tweens.Add and each frame's Step first waits out the delay and
    /// then calls Startup once to take the start value. After that it applies the eased progress
    /// and fires onUpdate. On the last loop it applies the end value, fires onComplete and kills
    /// the tween, firing onKill.
    /// </summary>
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// This stub has only these five eases, while DOTween's Ease has many more (InOutSine, OutBack
    /// and others).
    /// </summary>
    public enum Ease { OutQuad, Linear, InSine, OutSine, OutExpo }
    /// <summary>
    /// Only Restart is defined here; DOTween's LoopType also has Yoyo and Incremental.
    /// </summary>
    public enum LoopType { Restart }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed, delayElapsed;
        internal int loops = 1, completedLoops;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete, onUpdate, onKill;
        internal bool started, killed;

        internal abstract void Startup();
        internal abstract void Apply(float easedPosition);

        // One frame: false when the tween is over.
        internal bool Step(float dt)
        {
            if (killed) return false;
            if (target is UnityEngine.Object uo && uo == null) { killed = true; return false; }
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return true;
                dt = delayElapsed - delay;
            }
            if (!started) { started = true; Startup(); }
            elapsed += dt;
            while (true)
            {
                if (duration > 0f && elapsed < duration)
                {
                    Apply(Easing.Evaluate(ease, elapsed / duration));
                    Call(onUpdate);
                    return !killed;
                }
                completedLoops++;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Apply(1f);
                    Call(onUpdate);
                    if (killed) return false;
                    Call(onComplete);
                    Kill(false);
                    return false;
                }
                // LoopType.Restart: the next loop starts again from the start value.
                elapsed = duration > 0f ? elapsed - duration : 0f;
                if (duration <= 0f) return true; // a zero-length loop: one a frame
            }
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete)
            {
                if (!started) { started = true; Startup(); }
                Apply(1f);
                killed = true;
                Call(onComplete);
            }
            killed = true;
            Call(onKill);
        }

        static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public abstract class Tweener : Tween { }

    // A tween from the value the getter gives when it starts to the end value.
    internal sealed class ValueTweener<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        T start, end;

        internal ValueTweener(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.end = end;
            this.duration = duration; this.lerp = lerp;
            Tweens.Add(this);
        }

        internal Func<T, T, T> adjustEnd;

        internal override void Startup()
        {
            start = getter();
            if (adjustEnd != null) end = adjustEnd(start, end);
        }

        internal override void Apply(float p) => setter(lerp(start, end, p));
    }

    // Shakes around the start value, growing weaker; ends where it started.
    internal sealed class ShakeTweener : Tweener
    {
        readonly Transform t;
        readonly Vector3 strength;
        Vector3 start;
        readonly System.Random rng = new System.Random();

        internal ShakeTweener(Transform t, float duration, Vector3 strength)
        {
            target = t; this.t = t; this.duration = duration; this.strength = strength;
            ease = Ease.Linear;
            Tweens.Add(this);
        }

        internal override void Startup() => start = t.position;
        internal override void Apply(float p)
        {
            if (p >= 1f) { t.position = start; return; }
            float k = 1f - p;
            Vector3 r = new Vector3((float)(rng.NextDouble() * 2 - 1), (float)(rng.NextDouble() * 2 - 1), (float)(rng.NextDouble() * 2 - 1));
            t.position = start + Vector3.Scale(r, strength) * k;
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            t = Mathf.Clamp01(t);
            const float halfPi = Mathf.PI / 2f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * halfPi);
                case Ease.OutSine: return Mathf.Sin(t * halfPi);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                default: return 1f - (1f - t) * (1f - t); // OutQuad, the default
            }
        }
    }
}
