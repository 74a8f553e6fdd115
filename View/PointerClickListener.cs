/*
 * Forwards UI pointer clicks on a GameObject to the onClick delegate, passing that GameObject;
 * this class never reads the two parameter fields. Get returns the existing listener or adds one,
 * so repeated calls reuse a single listener.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerClickListener : MonoBehaviour, IPointerClickHandler
{
	public delegate void VoidDelegate (GameObject go);
    public VoidDelegate onClick;
	public object parameter;
	public object parameter1;
	
	public static PointerClickListener Get (GameObject go)
	{
        PointerClickListener listener = go.GetComponent<PointerClickListener>();
		if (listener == null)
            listener = go.AddComponent<PointerClickListener>();
		return listener;
	}
	
	public void OnPointerClick (PointerEventData eventData)
	{
		if (onClick != null)
		{
            onClick(gameObject);
        }
	}
}
