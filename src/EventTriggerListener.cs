/*
 * Passes a pointer press on its object to onDown, with the object pressed. Get adds the listener
 * to an object that has none, so callers can set onDown on any button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventTriggerListener : MonoBehaviour, IPointerDownHandler {
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onDown;

    public static EventTriggerListener Get(GameObject go) {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null) {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData) {
        if (onDown != null) {
            onDown(gameObject);
        }
    }
}
