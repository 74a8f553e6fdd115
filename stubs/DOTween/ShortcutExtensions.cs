// Replacement for DOTween (DG.Tweening): the shortcuts on Unity objects that the game calls
// (DOMove/X/Y, DOLocalMove/X/Y, DOScale, DORotate, DOLocalRotate, DOShakePosition, DOFade, DOKill).
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static Tweener V3(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration) =>
            new ValueTweener<Vector3>(t, get, set, end, duration, Vector3.LerpUnclamped);
        static Tweener F(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration) =>
            new ValueTweener<float>(target, get, set, end, duration, Mathf.LerpUnclamped);

        /// <summary>
        /// Unlike DOTween, DOMove and its axis forms take no snapping argument, so positions are
        /// never rounded to whole units.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.position, v => target.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            F(target, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            F(target, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            F(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            F(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            V3(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        // Euler angles, each axis the short way round.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            Rotate(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration);

        /// <summary>
        /// This stub takes no RotateMode argument as DOTween does, and always turns each axis the
        /// short way: from 350 to 10 degrees, Short(-340) gives 20, so the end becomes 370.
        /// </summary>
        static Tweener Rotate(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration)
        {
            var tw = new ValueTweener<Vector3>(target, get, set, endValue, duration, Vector3.LerpUnclamped);
            tw.adjustEnd = (s, e) => new Vector3(s.x + Short(e.x - s.x), s.y + Short(e.y - s.y), s.z + Short(e.z - s.z));
            return tw;
        }
        static float Short(float d) { d %= 360f; if (d > 180f) d -= 360f; if (d < -180f) d += 360f; return d; }

        // Random offsets within the strength, fading out; vibrato and randomness are not modelled.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90) =>
            new ShakeTweener(target, duration, strength);

        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            F(target, () => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration);

        // Kills the tweens whose target is this component; returns how many.
        public static int DOKill(this Component target, bool complete = false) => Tweens.KillTarget(target, complete);
    }
}
