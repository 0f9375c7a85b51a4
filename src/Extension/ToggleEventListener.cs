/*
 * Generic base that reacts to bool events on the shared UIEventSystem, such as those
 * ToggleEventDispatcher sends. Awake subscribes OnToggleEvent to each row's event type and fetches
 * the target component of type T from the same object; OnDestroy unsubscribes. On an event whose
 * first parameter is a bool, each row with a matching event type goes to ExecuteOnBehaviour or
 * ExecuteOffBehaviour, and the subclass applies that row's values to the target.
 */
namespace Branevia.UI.Extension
{
    using System.Collections.Generic;
    using Base;
    using Pattern.Singleton;
    using UnityEngine;

    public abstract class ToggleEventListener<T, TL> : MonoBehaviour where TL : EventTypeListener
    {
        private UIEventSystem _eventSystem;

        /// <summary>
        /// Rows of type TL; a row's EventType chooses which events it reacts to.
        /// </summary>
        [SerializeField] public List<TL> _eventList;
        
        /// <summary>
        /// Component on the same GameObject that the subclass acts on.
        /// </summary>
        protected T _target;

        /// <summary>
        /// If no T is found, the error is logged and this component is destroyed, and OnDestroy
        /// then unsubscribes it.
        /// </summary>
        private void Awake()
        {
            _eventSystem = Singleton<UIEventSystem>.Instance;
            AddEventListeners();
            _target = GetComponent<T>();
            if (_target == null)
            {
                Debug.LogErrorFormat("Unable to find a {0}", typeof(T).Name);
                Destroy(this);
            }
        }

        protected void AddEventListeners()
        {
            foreach (var eventTypeListener in _eventList)
            {
                if (!string.IsNullOrEmpty(eventTypeListener.EventType))
                {
                    _eventSystem.AddEventListener(eventTypeListener.EventType, OnToggleEvent);
                }
            }
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        protected void RemoveListeners()
        {
            foreach (var eventTypeListener in _eventList)
            {
                if (!string.IsNullOrEmpty(eventTypeListener.EventType))
                {
                    _eventSystem.RemoveEventListener(eventTypeListener.EventType, OnToggleEvent);
                }
            }
        }

        /// <summary>
        /// With isOn true for event "Music" and two rows for "Music", ExecuteOnBehaviour runs
        /// twice, once per row, in list order.
        /// </summary>
        public void OnToggleEvent(string eventType, params object[] evtParams)
        {
            // clean up internal events if the object disappears
            if (_target == null)
            {
                RemoveListeners();
                return;
            }

            // Only a bool first parameter is handled, so pointer events sent under the same name
            // do nothing here.
            if (evtParams != null && evtParams.Length > 0 && evtParams[0] != null && evtParams[0] is bool)
            {
                bool isOn = (bool)evtParams[0];
                foreach (var eventTypeListener in _eventList)
                {
                    if (eventTypeListener.EventType == eventType)
                    {
                        if (isOn)
                        {
                            ExecuteOnBehaviour(eventTypeListener);
                        }
                        else
                        {
                            ExecuteOffBehaviour(eventTypeListener);
                        }
                    }
                }
            }
        }

        protected abstract void ExecuteOffBehaviour(TL eventTypeListener);

        protected abstract void ExecuteOnBehaviour(TL eventTypeListener);
    }
}
