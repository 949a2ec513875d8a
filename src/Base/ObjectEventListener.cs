/*
 * Forwards Unity pointer down and up events on a GameObject to C# event subscribers, passing the
 * object's transform and the pointer data. Get returns the object's existing listener or adds one,
 * so repeated calls share one component and its subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Base
{
    //物体的按下/抬起事件
    public class ObjectEventListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<Transform, PointerEventData> PointerDownEvent;
        public event Action<Transform, PointerEventData> PointerUpEvent;

        public static ObjectEventListener Get(GameObject go)
        {
            ObjectEventListener listener = go.GetComponent<ObjectEventListener>();
            if (null == listener)
            {
                listener = go.AddComponent<ObjectEventListener>();
            }

            return listener;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Nothing is raised when no handler is subscribed.
            if (null != PointerDownEvent)
            {
                PointerDownEvent(transform, eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (null != PointerUpEvent)
            {
                PointerUpEvent(transform, eventData);
            }
        }
    }
}
