/*
 * Keeps one combined delegate per message type in a shared static map, which AddListener and
 * RemoveListener rebuild; Dispatch picks the entry by the compile-time type T, not the message's
 * runtime type.
 */
namespace Branevia.Messaging
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Hands each message to the listeners of its type.
    /// </summary>
    public static class MessageRouter
    {
        private static readonly Dictionary<Type, Delegate> _listeners = new Dictionary<Type, Delegate>();

        public static void AddListener<T>(Action<T> listener)
        {
            // A missing entry leaves current null, and Combine(null, listener) returns listener
            // alone.
            _listeners.TryGetValue(typeof(T), out Delegate current);
            _listeners[typeof(T)] = Delegate.Combine(current, listener);
        }

        public static void RemoveListener<T>(Action<T> listener)
        {
            if (_listeners.TryGetValue(typeof(T), out Delegate current))
            {
                // Removing the last listener stores null, which Dispatch's null-conditional call
                // skips.
                _listeners[typeof(T)] = Delegate.Remove(current, listener);
            }
        }

        public static void Dispatch<T>(T message)
        {
            if (_listeners.TryGetValue(typeof(T), out Delegate current))
            {
                (current as Action<T>)?.Invoke(message);
            }
        }
    }
}
