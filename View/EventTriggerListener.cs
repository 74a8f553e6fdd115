/*
 * Turns Unity EventSystem pointer and selection callbacks on a GameObject into plain delegates
 * that receive that GameObject. Get attaches the component on first use and returns the same one
 * afterwards. For click, down, up and select, each override first fires the shared static
 * onAnyOperation hook and then the instance delegate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : EventTrigger
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public VoidDelegate onDown;//按下
    public VoidDelegate onUp;//松开
    public VoidDelegate onEnter;
    public VoidDelegate onExit;
    public VoidDelegate onSelect;//是否选中
    public VoidDelegate onUpdateSelect;

    /// <summary>
    /// Static, so one handler assigned here sees click, down, up and select on every listener;
    /// enter, exit and update-select do not fire it.
    /// </summary>
    public static VoidDelegate onAnyOperation;

    /// <summary>
    /// Reuses an existing listener, so repeated Get calls on one object share the same delegates
    /// instead of stacking components.
    /// </summary>
    static public new EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) listener = go.AddComponent<EventTriggerListener>();
        return listener;
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (onAnyOperation != null)
        {
            onAnyOperation(this.gameObject);
        }

        if (onClick != null) onClick(gameObject);
    }
    public override void OnPointerDown(PointerEventData eventData)
    {
        if (onAnyOperation != null)
        {
            onAnyOperation(this.gameObject);
        }

        if (onDown != null) onDown(gameObject);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if (onAnyOperation != null)
        {
            onAnyOperation(this.gameObject);
        }

        if (onUp != null) onUp(gameObject);
    }
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (onEnter != null) onEnter(gameObject);
    }
    public override void OnPointerExit(PointerEventData eventData)
    {
        if (onExit != null) onExit(gameObject);
    }
    public override void OnSelect(BaseEventData eventData)
    {
        if (onAnyOperation != null)
        {
            onAnyOperation(this.gameObject);
        }

        if (onSelect != null) onSelect(gameObject);
    }
    public override void OnUpdateSelected(BaseEventData eventData)
    {
        if (onUpdateSelect != null) onUpdateSelect(gameObject);
    }
}
