/*
 * A window for showing upcoming models. It holds a title, a show area, theme sprites and the list
 * of shown model transforms, with constants for the count and for head and normal scale. Its Init,
 * push, pop and layout methods have empty bodies, so calling them changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace View
{
    public class WndNextModel : MonoBehaviour
    {
        public const int ShowCount = 2;
        public const float HeadScale = 1f;
        public const float NormalScale = 0.6f;

        MultiTextMgr mTitleText = null;
        RectTransform mTsfShowArea = null;
        List<Sprite> mThemeSprite = new List<Sprite>();
        List<RectTransform> mShowModelList = new List<RectTransform>();

        void Start()
        {
        }

        public void Init()
        {

        }

        private void InitShowModelTheme()
        {

        }

        public void PushModel()
        {

        }

        private void AdjustModelSizeAndPos()
        {

        }

        public void PopModel(int model_num)
        {

        }
    }
}
