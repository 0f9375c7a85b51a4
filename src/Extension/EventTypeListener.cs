/*
 * Inspector entries pairing an event type name with the values to apply when a toggle event
 * reports on or off: trigger names for animators, EToggleBehavior values for toggles.
 */
namespace Branevia.UI.Extension
{
    using System;
    using UnityEngine;

    [Serializable]
    public abstract class EventTypeListener
    {
        [SerializeField] public string EventType;
    }

    [Serializable]
    public abstract class EventTypeListener<T> : EventTypeListener
    {
        [SerializeField] public T OnBehavior;
        [SerializeField] public T OffBehavior;
    }

    [Serializable]
    public class EventTypeListenerString : EventTypeListener<string>
    {
    }

    [Serializable]
    public class EventTypeListenerToggleBehaviour : EventTypeListener<EToggleBehavior>
    {
    }
}
