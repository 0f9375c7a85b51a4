/*
 * Keeps one multicast delegate per event-type string. Adding a listener combines it into the
 * stored delegate, removing one subtracts it, and dispatching calls the whole chain with the event
 * type and parameters. Dispatch does nothing when the type has no entry.
 */
using System.Collections.Generic;

namespace Branevia.UI.Base
{
    public class UIEventSystem
    {
        public delegate void UIEventListener(string eventType, params object[] evtParams);

        private readonly Dictionary<string, UIEventListener> _eventMap = null;

        UIEventSystem()
        {
            _eventMap = new Dictionary<string, UIEventListener>();
        }

        public void AddEventListener(string eventType, UIEventListener listener)
        {
            if (!_eventMap.ContainsKey(eventType)) {
                _eventMap[eventType] = listener;
            } else {
                _eventMap[eventType] += listener;
            }
        }

        public void RemoveEventListener(string eventType, UIEventListener listener)
        {
            if (_eventMap.ContainsKey(eventType)) {
                // Removing the last listener leaves the key mapped to null, so a later dispatch
                // finds null and calls nothing.
                _eventMap[eventType] -= listener;
            }
        }

        public void DispatchEvent(string eventType, params object[] evtParams)
        {
            _eventMap.TryGetValue(eventType, out UIEventListener listener);
            listener?.Invoke(eventType, evtParams);
        }
    }
}
