// Stand-in for the Unity engine, written for this project from the calls that its scripts make.

namespace UnityEngine.Events
{
    using System;
    using System.Collections.Generic;

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added at run time are not serialized, so a clone starts without them.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
