/*
 * Plays open and close transitions on UI panels with DOTween. PlayUIAnimation casts the panel
 * table's short code to UIPanelAnim and dispatches to one scale, slide or fade helper, picking the
 * direction through a bReverse flag and the ease per case. Each helper sets its own start state,
 * runs one tween and invokes the optional callback when that tween completes, so callers chain
 * follow-up work such as hiding a panel through the callback. A null panel or an unhandled code
 * invokes the callback at once, synchronously.
 */
namespace View
{
    using UnityEngine;
    using DG.Tweening;
    using System;

    /// <summary>
    /// Holds only static helpers and stores no tween, so calling again on a panel that is still
    /// animating starts a second tween next to the first.
    /// </summary>
    public class UIAnimation
    {
        /// <summary>
        /// The panel table's animation values (UiPanelTpl.OpenPanelAnimType/ClosePanelAnimType are shorts); EAT_NULL is no animation.
        /// </summary>
        public static class EAnimationType
        {
            public const short EAT_NULL = (short)UIPanelAnim.None;
        }

        #region 界面动画
        /// <summary>
        /// 动画播放
        /// </summary>
        public static void PlayUIAnimation(GameObject uiPrefab, short animType, float fDuration, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            // The cast does no range check: any short without a matching branch, EAT_NULL
            // included, falls through to the final else.
            UIPanelAnim uianim = (UIPanelAnim)animType;
            // Each pair of codes shares one helper; BigToSmall and the Screen-to-edge codes pass
            // true for bReverse to run it backwards.
            if (uianim == UIPanelAnim.DOScale_SmallToBig)   //缩小放大动态效果类
            {
                DOScale_SmallToBig_Anim(uiPrefab, fDuration, Ease.Linear, false, callBack);
            }
            else if (uianim == UIPanelAnim.DOScale_BigToSmall)
            {
                DOScale_SmallToBig_Anim(uiPrefab, fDuration, Ease.Linear, true, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_LeftToScreen) //滑出滑入动态效果类
            {
                DOMove_LeftToScreen_Anim(uiPrefab, fDuration, Ease.Linear, false, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_ScreenToLeft)
            {
                DOMove_LeftToScreen_Anim(uiPrefab, fDuration, Ease.Linear, true, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_RightToScreen)
            {
                // Only the right-side slide uses non-linear easing: OutExpo slows the entry near
                // its end and InSine speeds the exit up. Every other slide and scale passes
                // Ease.Linear, and the fades set no ease, so DOTween's default ease applies.
                DOMove_RightToScreen_Anim(uiPrefab, fDuration, Ease.OutExpo, false, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_ScreenToRight)
            {
                DOMove_RightToScreen_Anim(uiPrefab, fDuration, Ease.InSine, true, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_TopToScreen)
            {
                DOMove_TopToScreen_Anim(uiPrefab, fDuration, Ease.Linear, false, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_ScreenToTop)
            {
                DOMove_TopToScreen_Anim(uiPrefab, fDuration, Ease.Linear, true, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_BottomToScreen)
            {
                DOMove_BottomToScreen_Anim(uiPrefab, fDuration, Ease.Linear, false, callBack);
            }
            else if (uianim == UIPanelAnim.DOMove_ScreenBottom)
            {
                DOMove_BottomToScreen_Anim(uiPrefab, fDuration, Ease.Linear, true, callBack);
            }
            else if (uianim == UIPanelAnim.DoFade_FadeIn)   //渐现渐隐动态效果类
            {
                DOFade_FadeIn_Anim(uiPrefab, fDuration, callBack);
            }
            else if (uianim == UIPanelAnim.DoFade_FadeOut)
            {
                DOFade_FadeOut_Anim(uiPrefab, fDuration, callBack);
            }
            else
            {
                // Unhandled codes invoke the callback before PlayUIAnimation returns, not on a
                // later frame.
                if (callBack != null)
                    callBack();
            }
        }

        /// <summary>
        /// 界面动画
        /// </summary>
        public static void DOScale_SmallToBig_Anim(GameObject uiPrefab, float fDuration, Ease easeType = Ease.Linear, bool bReverse = false, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            // The start scale is forced before tweening so the full 1→0 or 0→1 range always plays,
            // whatever scale an earlier interrupted animation left behind.
            if (bReverse)
            {
                uiPrefab.transform.localScale = Vector3.one;
                Tweener tweener = uiPrefab.transform.DOScale(0f, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    // After shrinking, the scale snaps back to one before the callback runs, so
                    // the panel ends at full size. Anything that should hide it has to happen in
                    // the callback or later.
                    uiPrefab.transform.localScale = Vector3.one;
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
            else
            {
                uiPrefab.transform.localScale = Vector3.zero;
                Tweener tweener = uiPrefab.transform.DOScale(1f, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    uiPrefab.transform.localScale = Vector3.one;
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
        }

        public static void DOFade_FadeIn_Anim(GameObject uiPrefab, float fDuration, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            // The fade is applied to this CanvasGroup, whose alpha multiplies the alpha of every
            // graphic beneath it, so the whole panel fades as one.
            CanvasGroup cGroup = uiPrefab.GetOrAddComponent<CanvasGroup>();
            float fAlpha = 0f;
            cGroup.alpha = 0f;
            // The tween drives a captured local float, not the CanvasGroup, and OnUpdate copies
            // that float across each frame. Unity's overloaded null check then skips a group
            // destroyed mid-fade instead of throwing.
            DOTween.To(() => fAlpha, x => fAlpha = x, 1f, fDuration).OnUpdate(() =>
            {
                if (cGroup != null)
                    cGroup.alpha = fAlpha;
            }).OnComplete(() =>
            {
                if (cGroup != null)
                    cGroup.alpha = 1f;
                if (callBack != null)
                    callBack();
            });
        }

        public static void DOFade_FadeOut_Anim(GameObject uiPrefab, float fDuration, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            CanvasGroup cGroup = uiPrefab.GetOrAddComponent<CanvasGroup>();
            float fAlpha = 1f;
            // Fading out leaves alpha at 0 but touches neither the panel's active state nor the
            // group's raycast or interactable flags. Any change to those belongs in the callback.
            cGroup.alpha = 1f;
            DOTween.To(() => fAlpha, x => fAlpha = x, 0f, fDuration).OnUpdate(() =>
            {
                if (cGroup != null)
                    cGroup.alpha = fAlpha;
            }).OnComplete(() =>
            {
                if (cGroup != null)
                    cGroup.alpha = 0f;
                if (callBack != null)
                    callBack();
            });
        }

        private static void DOMove_LeftToScreen_Anim(GameObject uiPrefab, float fDuration, Ease easeType = Ease.Linear, bool bReverse = false, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            if (bReverse)   //由显示区域到左边
            {
                // DOMoveX tweens world position, not anchoredPosition, so -10 and 0 are
                // world-space x values. The exit starts from wherever the panel currently is.
                Tweener tweener = uiPrefab.GetComponent<RectTransform>().DOMoveX(-10, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
            else //由左边到显示区域
            {
                // Entry first snaps world x to -10, keeping y and z, then slides to x = 0. For
                // example, a panel at (0, 3, 0) jumps to (-10, 3, 0) and moves back to (0, 3, 0)
                // over fDuration.
                RectTransform transScale = uiPrefab.GetComponent<RectTransform>();
                Vector3 ePos = transScale.position;
                ePos.x = -10f;
                transScale.position = ePos;
                Tweener tweener = transScale.DOMoveX(0, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
        }
        /// <summary>
        /// Mirrors the left slide with world x = 10 as the off-side end and x = 0 as the shown end.
        /// </summary>
        private static void DOMove_RightToScreen_Anim(GameObject uiPrefab, float fDuration, Ease easeType = Ease.Linear, bool bReverse = false, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            if (bReverse)   //由显示区域到右边
            {
                Tweener tweener = uiPrefab.GetComponent<RectTransform>().DOMoveX(10, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
            else //由右边到显示区域
            {
                RectTransform transScale = uiPrefab.GetComponent<RectTransform>();
                Vector3 ePos = transScale.position;
                ePos.x = 10f;
                transScale.position = ePos;

                Tweener tweener = transScale.DOMoveX(0, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
        }
        /// <summary>
        /// Slides on world y between 15 and 0. For example, entry moves a panel at (2, 0, 0) to (2,
        /// 15, 0), then tweens y back down to 0.
        /// </summary>
        private static void DOMove_TopToScreen_Anim(GameObject uiPrefab, float fDuration, Ease easeType = Ease.Linear, bool bReverse = false, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            if (bReverse)   //由显示区域到上边
            {
                Tweener tweener = uiPrefab.GetComponent<RectTransform>().DOMoveY(15, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
            else //由上边到显示区域
            {
                RectTransform transRect = uiPrefab.GetComponent<RectTransform>();
                Vector3 ePos = transRect.position;
                ePos.y = 15f;
                transRect.position = ePos;

                Tweener tweener = transRect.DOMoveY(0, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
        }
        /// <summary>
        /// Same as the top slide but with world y = -15, so the panel enters from below and exits
        /// downward.
        /// </summary>
        private static void DOMove_BottomToScreen_Anim(GameObject uiPrefab, float fDuration, Ease easeType = Ease.Linear, bool bReverse = false, Action callBack = null)
        {
            if (uiPrefab == null)
            {
                if (callBack != null)
                    callBack();
                return;
            }
            if (bReverse)   //由显示区域到下边
            {
                Tweener tweener = uiPrefab.GetComponent<RectTransform>().DOMoveY(-15, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
            else //由下边到显示区域
            {
                RectTransform transRect = uiPrefab.GetComponent<RectTransform>();
                Vector3 ePos = transRect.position;
                ePos.y = -15f;
                transRect.position = ePos;

                Tweener tweener = transRect.DOMoveY(0, fDuration).SetEase(easeType);
                tweener.OnComplete(() =>
                {
                    tweener.Kill();
                    if (callBack != null)
                        callBack();
                });
            }
        }

        #endregion
    }
}
