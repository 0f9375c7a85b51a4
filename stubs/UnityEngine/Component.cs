// Stand-in for the Unity engine, written for this project from the calls that its scripts make.

namespace UnityEngine
{
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// A part of a game object; the lookups search the game object it belongs to.
    /// </summary>
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            gameObject.GetComponentsInChildren(includeInactive, result);
        }
    }

    /// <summary>
    /// Position and place in the hierarchy. The stand-in keeps local positions only.
    /// </summary>
    public sealed class Transform : Component
    {
        private Transform _parent;

        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Transform parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// Moves this object under the parent (null for a root), running the callbacks of a change
        /// of activity.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Detach();
            AttachTo(parent);
            Engine.HierarchyChanged(gameObject, wasActive);
        }

        internal void Detach()
        {
            if (_parent != null)
            {
                _parent.Children.Remove(this);
            }
            else
            {
                Engine.Roots.Remove(gameObject);
            }
        }

        internal void AttachTo(Transform parent)
        {
            _parent = parent;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
            else
            {
                Engine.Roots.Add(gameObject);
            }
        }
    }

    /// <summary>
    /// A component that can be enabled; the engine calls its callbacks found by name.
    /// </summary>
    public class Behaviour : Component
    {
        [SerializeField]
        private bool _enabled = true;

        internal bool IsAwake { get; set; }
        internal bool IsStarted { get; set; }

        /// <summary>
        /// OnEnable was called and OnDisable not yet.
        /// </summary>
        internal bool IsLive { get; set; }

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }

                _enabled = value;
                if (value && gameObject.activeInHierarchy)
                {
                    Engine.Enable(this);
                }
                else if (!value)
                {
                    Engine.Disable(this, false);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && gameObject.activeInHierarchy; }
        }
    }

    /// <summary>
    /// A script component; its coroutines end when its object is deactivated or destroyed.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }

            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(routine);
        }
    }
}
