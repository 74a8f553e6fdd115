/*
 * Base class for UI panels. Subclasses implement the four lifecycle hooks, and the base forwards
 * pointer-down and end-drag events to a per-panel GMUtil. It also offers helpers that assign
 * sprites from named atlases and wire buttons with a click sound and an optional shake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace View
{
    using System;
    using UnityEngine.EventSystems;

    public abstract class UIBase : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
    {
        [HideInInspector]
        public UICommonBind uiCommonBind;

        public enum ButtonAniType
        {
            none = 0,
            shake = 1
        }

        public abstract void OnInitUI();

        public abstract void OnShow(params object[] args);

        public abstract void OnHide();

        public abstract void OnClose();

        private GMUtil mGMUtil = new GMUtil();

        public void OnPointerDown(PointerEventData eventData)
        {
            mGMUtil.HandlePointDown();
        }

        /// <summary>
        /// Left empty on purpose: Unity's event system picks its drag target by IDragHandler, so
        /// this handler is what lets OnEndDrag reach the panel.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            mGMUtil.HandleEndDrag();
        }

        public void BindDynamicImage(Image ImgComponent, string strSpriteName)
        {
            if (null == ImgComponent || string.IsNullOrEmpty(strSpriteName))
                return;

            string atlasName = string.Empty;
            // The atlas is chosen by substring, tested in order Battle, Common, Game. For example,
            // "CommonUIAtlas_btn" loads Texture/UIAtlas/CommonUIAtlas, and a name matching none of
            // the three leaves the image unchanged.
            if (strSpriteName.Contains("BattleUIAtlas"))
            {
                atlasName = "BattleUIAtlas";
            }
            else if (strSpriteName.Contains("CommonUIAtlas"))
            {
                atlasName = "CommonUIAtlas";
            }
            else if (strSpriteName.Contains("GameUIAtlas"))
            {
                atlasName = "GameUIAtlas";
            }
            else
            {
                return;
            }

            Sprite[] szSprite = UtilTools.LoadAtlasRes(UtilTools.StringBuilder("Texture/UIAtlas/", atlasName));
            if (szSprite == null || szSprite.Length <= 0)
            {
                return;
            }

            for (int i = 0; i < szSprite.Length; i++)
            {
                // Only the atlas sprite's name is trimmed before the exact comparison, and the
                // first match wins.
                if (szSprite[i].name.Trim().Equals(strSpriteName))
                {
                    ImgComponent.sprite = szSprite[i];

                    break;
                }
            }
        }

        /// <summary>
        /// 这个BindButton函数:对于subUIView及mainUIView不合适
        /// 会把prefab上原来绑定的listener给移掉
        /// </summary>
        public void BindButton(Button btn_component, PointerClickListener.VoidDelegate btnDelegate, ButtonAniType type = ButtonAniType.none, Action callBack = null)
        {
            if (btn_component == null)
            {
                return;
            }
            // Both click paths are overwritten, not added to: the PointerClickListener delegate is
            // assigned, and every existing Button listener is removed.
            PointerClickListener.Get(btn_component.gameObject).onClick = btnDelegate;
            btn_component.onClick.RemoveAllListeners();
            btn_component.onClick.AddListener(delegate ()
            {
                // The caller's callback runs before the click sound and the shake start.
                if (callBack != null)
                    callBack();

                //点击效果
                SingletonView<SoundManager>.Instance.Play("AudioClip/button_click");
                ScaleButton(btn_component, type);
            });
        }

        private void ScaleButton(Button btn, ButtonAniType type)
        {
            if (null == btn)
                return;

            switch (type)
            {
                case ButtonAniType.none:
                    break;
                case ButtonAniType.shake:
                    {
                        //变化的目标值
                        Vector3 scaleDefaut = Vector3.one;
                        // The shake grows to 1.1 over 0.1s, then eases back to one. It always
                        // returns to Vector3.one, not to the button's earlier scale, and killing
                        // the grow tween snaps the scale straight to one.
                        btn.gameObject.GetComponent<RectTransform>().DOScale(scaleDefaut * 1.1f, 0.1f).OnComplete(delegate ()
                        {
                            if (btn != null)
                                btn.gameObject.GetComponent<RectTransform>().DOScale(scaleDefaut, 0.1f);
                        }).OnKill(delegate ()
                        {
                            if (btn != null)
                                btn.gameObject.GetComponent<RectTransform>().localScale = scaleDefaut;
                        });
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
