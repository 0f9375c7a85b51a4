/*
 * Plays animator triggers in response to pointer events sent through the shared UIEventSystem.
 * Awake subscribes OnEvent to each row's event type, and OnDestroy unsubscribes it. When an event
 * arrives whose first parameter is an EPointerEventType, every row matching both the event name
 * and that pointer kind fires its trigger. This pairs with PointerEventDispatcher, which sends the
 * pointer kind as that parameter.
 */
namespace Branevia.UI.Extension
{
    using System;
    using System.Collections.Generic;
    using Base;
    using Pattern.Singleton;
    using UnityEngine;

    /// <summary>
    /// This class fires animator triggers when pointer events are dispatched on the UI event system. Drop it in your UI Scene use the available properties
    /// to set which event and pointer event type fire which animation trigger.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class PointerEventListener : MonoBehaviour
    {
        /// <summary>
        /// One inspector row: the event name to listen for, the pointer kind it must carry, and the
        /// trigger to set.
        /// </summary>
        [Serializable]
        private class EventTypeListener
        {
            [SerializeField] public string EventType;
            [SerializeField] public EPointerEventType PointerEventType;
            [SerializeField] public string Animation;
        }
        
        
        [SerializeField] private List<EventTypeListener> _eventList;
        
        
        private UIEventSystem _eventSystem;
        private Animator _animator;
        
        private void Awake()
        {
            _eventSystem = Singleton<UIEventSystem>.Instance;
            AddEventListeners();
            _animator = GetComponent<Animator>();
            if (_animator == null)
            {
                Debug.LogError("Unable to find a Animator");
                Destroy(this);
            }
        }

        /// <summary>
        /// Rows with an empty event type or empty trigger name are not subscribed.
        /// </summary>
        protected void AddEventListeners()
        {
            foreach (var eventTypeListener in _eventList)
            {
                if (!string.IsNullOrEmpty(eventTypeListener.EventType) && !string.IsNullOrEmpty(eventTypeListener.Animation))
                {
                    _eventSystem.AddEventListener(eventTypeListener.EventType, OnEvent);
                }
            }
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        /// <summary>
        /// Only the event type is checked here, so this covers every row AddEventListeners
        /// subscribed.
        /// </summary>
        protected void RemoveListeners()
        {
            foreach (var eventTypeListener in _eventList)
            {
                if (!string.IsNullOrEmpty(eventTypeListener.EventType))
                {
                    _eventSystem.RemoveEventListener(eventTypeListener.EventType, OnEvent);
                }
            }
        }

        /// <summary>
        /// For event "Play" carrying PointerClick, a row {Play, PointerClick, "Pop"} sets trigger
        /// "Pop", while a row {Play, PointerEnter} is ignored.
        /// </summary>
        public void OnEvent(string eventType, params object[] evtParams)
        {
            // clean up internal events if the object disappears
            if (_animator == null)
            {
                // Once the animator is gone, this stops further events from reaching this
                // component.
                RemoveListeners();
                return;
            }

            // Events whose first parameter is not a pointer kind, such as a toggle's bool, are
            // ignored.
            if (evtParams != null && evtParams.Length > 0 && evtParams[0] != null && evtParams[0] is EPointerEventType)
            {
                EPointerEventType pointerEventType = (EPointerEventType)evtParams[0];
                foreach (var eventTypeListener in _eventList)
                {
                    if (eventTypeListener.EventType == eventType &&
                        pointerEventType.Equals(eventTypeListener.PointerEventType))
                    {
                        _animator.SetTrigger(eventTypeListener.Animation);
                    }
                }
            }
        }
    }
}
