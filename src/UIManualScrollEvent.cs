/*
 * Forwards scroll-wheel deltas over this UI element to OnMouseScroll on broadcast_obj, if it has
 * one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIManualScrollEvent : MonoBehaviour, IScrollHandler
{
	public GameObject broadcast_obj;

	public void OnScroll(PointerEventData eventData)
	{
		broadcast_obj.SendMessage("OnMouseScroll", eventData.scrollDelta, SendMessageOptions.DontRequireReceiver);
	}
}
