// Stand-in for the Unity engine (UnityEngine.UI): the widgets keep the values the code sets; Button
// hears clicks as an IPointerClickHandler and invokes onClick; layout components keep their settings
// and lay out nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform ?? RectTransform.MakeRect(gameObject);
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public string text { get => m_Text; set => m_Text = value ?? ""; }

        // No font is measured: a wide (CJK) character is one em, others half an em.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in m_Text.Split('\n'))
                {
                    float w = 0f;
                    foreach (char ch in line) w += ch >= 0x2E80 ? m_FontSize : m_FontSize * 0.5f;
                    widest = Math.Max(widest, w);
                }
                return widest;
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        Sprite m_OverrideSprite;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Sprite overrideSprite { get => m_OverrideSprite ?? m_Sprite; set => m_OverrideSprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Selectable : MonoBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Transition m_Transition = Transition.ColorTint;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Transition transition { get => m_Transition; set => m_Transition = value; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        // Heard only when active, enabled and interactable.
        public void OnPointerClick(PointerEventData eventData)
        {
            // eventData is ignored, so any pointer button clicks; Unity's Button answers only the
            // left button.
            if (isActiveAndEnabled && interactable) m_OnClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Size = 0.2f;
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class ScrollRect : MonoBehaviour { }

    public class GridLayoutGroup : MonoBehaviour
    {
        [SerializeField] Vector2 m_Spacing;
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>
        /// Both are empty, so the RectTransform keeps its size; Unity's fitter sizes it from the
        /// content's preferred or minimum size.
        /// </summary>
        public void SetLayoutHorizontal() { }
        public void SetLayoutVertical() { }
    }

    public class GraphicRaycaster : MonoBehaviour { }
}
