// Stand-in for the Unity engine, written for this project from the calls that its scripts make.

namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A named object of the scene holding components in the order they were added, a Transform
    /// first.
    /// </summary>
    public sealed class GameObject : Object
    {
        private bool _activeSelf = true;

        internal readonly List<Component> Components = new List<Component>();

        /// <summary>
        /// Set by DontDestroyOnLoad on a root object.
        /// </summary>
        internal bool KeptOnLoad { get; set; }

        public Transform transform { get; }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool isRoot)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            if (isRoot)
            {
                Engine.Roots.Add(this);
            }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                return !IsDestroyed && _activeSelf &&
                       (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Activating runs Awake (once) and OnEnable down the hierarchy; deactivating runs OnDisable
        /// and ends the coroutines of its behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (_activeSelf == value || IsDestroyed)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            Engine.HierarchyChanged(this, wasActive);
        }

        /// <summary>
        /// Sets the flag only, for a clone that is still being built.
        /// </summary>
        internal void SetActiveFlag(bool value)
        {
            _activeSelf = value;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds the components the type requires first, fills serialized fields left null with
        /// the engine's defaults, and wakes the new component when the object is active.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (FindComponent(require.RequiredType) == null)
                {
                    AddComponent(require.RequiredType);
                }
            }

            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            SerializedFields.ApplyDefaults(component, 0);
            if (component is Behaviour behaviour && activeInHierarchy)
            {
                Engine.Enable(behaviour);
            }

            return component;
        }

        private Component FindComponent(Type type)
        {
            return Components.Find(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in Components)
            {
                if (component is T found)
                {
                    return found;
                }
            }

            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            foreach (Component component in Components)
            {
                if (component is T found)
                {
                    result.Add(found);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Depth-first, this object first; only active objects are searched.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            var result = new List<T>();
            GetComponentsInChildren(false, result);
            return result.Count > 0 ? result[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(this, includeInactive, result);
        }

        private static void Collect<T>(GameObject gameObject, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                return;
            }

            result.AddRange(gameObject.GetComponents<T>());
            foreach (Transform child in gameObject.transform.Children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }
    }
}
