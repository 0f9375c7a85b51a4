// Stand-in for the Unity engine, written for this project from the calls that its scripts make.
// Engine is the host's side of the stand-in, with no counterpart in the engine's own API: the
// example and the tests run frames, press keys and deliver clicks through it.

namespace UnityEngine
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine.EventSystems;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// Runs the scene: callbacks, frames, coroutines, input and event delivery.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();

        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly HashSet<KeyCode> _pressedKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static readonly Dictionary<string, MethodInfo> _callbacks = new Dictionary<string, MethodInfo>();

        #region Host

        /// <summary>
        /// Runs one frame of the given seconds: Start for behaviours not started yet, Update, the
        /// coroutines that are due, then LateUpdate.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.Unscaled += seconds;
            Time.Scaled += Time.deltaTime;
            _keysDown.UnionWith(_pressedKeys);
            _pressedKeys.Clear();

            List<Behaviour> toStart;
            while ((toStart = LiveBehaviours(false)).Count > 0)
            {
                foreach (Behaviour behaviour in toStart)
                {
                    if (behaviour.IsLive && !behaviour.IsStarted)
                    {
                        behaviour.IsStarted = true;
                        Call(behaviour, "Start");
                    }
                }
            }

            CallLive("Update");
            foreach (Coroutine coroutine in _coroutines.ToArray())
            {
                if (!coroutine.IsDone && coroutine.IsDue())
                {
                    Step(coroutine);
                }
            }

            CallLive("LateUpdate");
            _keysDown.Clear();
        }

        /// <summary>
        /// Presses a key for the next frame.
        /// </summary>
        public static void PressKey(KeyCode key)
        {
            _pressedKeys.Add(key);
        }

        /// <summary>
        /// Delivers a pointer click to every click handler of the object, in component order.
        /// </summary>
        public static void Click(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            var eventData = new PointerEventData(CurrentEventSystem()) { button = button };
            Send<IPointerClickHandler>(target, handler => handler.OnPointerClick(eventData));
        }

        /// <summary>
        /// Delivers a submit to every submit handler of the object, in component order.
        /// </summary>
        public static void Submit(GameObject target)
        {
            var eventData = new BaseEventData(CurrentEventSystem());
            Send<ISubmitHandler>(target, handler => handler.OnSubmit(eventData));
        }

        /// <summary>
        /// Delivers an event to every active and enabled handler of type T on an active object, as
        /// the event system does.
        /// </summary>
        public static void Send<T>(GameObject target, Action<T> handle) where T : class, IEventSystemHandler
        {
            if (!target.activeInHierarchy)
            {
                return;
            }

            foreach (Component component in target.Components.ToArray())
            {
                if (component is T handler && !component.IsDestroyed &&
                    (!(component is Behaviour behaviour) || behaviour.isActiveAndEnabled))
                {
                    Guard(() => handle(handler));
                }
            }
        }

        /// <summary>
        /// Destroys every object, kept ones too, and starts time, input and scenes afresh, as
        /// leaving and entering play mode does.
        /// </summary>
        public static void Reset()
        {
            for (int guard = 0; Roots.Count > 0 && guard < 10000; guard++)
            {
                DestroyGameObject(Roots[Roots.Count - 1]);
            }

            _coroutines.Clear();
            _pressedKeys.Clear();
            _keysDown.Clear();
            Time.Reset();
            SceneManager.Reset();
        }

        #endregion

        #region Life cycle

        internal static bool IsKeyDown(KeyCode key)
        {
            return _keysDown.Contains(key);
        }

        private static EventSystem CurrentEventSystem()
        {
            return (EventSystem)Object.FindObjectOfType(typeof(EventSystem));
        }

        /// <summary>
        /// Every component of the loaded objects, depth-first in hierarchy order.
        /// </summary>
        internal static List<Component> AllComponents()
        {
            var result = new List<Component>();
            foreach (GameObject root in Roots.ToArray())
            {
                result.AddRange(root.GetComponentsInChildren<Component>(true));
            }

            return result;
        }

        private static List<Behaviour> LiveBehaviours(bool started)
        {
            var result = new List<Behaviour>();
            foreach (Component component in AllComponents())
            {
                if (component is Behaviour behaviour && behaviour.IsLive && behaviour.IsStarted == started)
                {
                    result.Add(behaviour);
                }
            }

            return result;
        }

        private static void CallLive(string method)
        {
            foreach (Behaviour behaviour in LiveBehaviours(true))
            {
                if (behaviour.IsLive)
                {
                    Call(behaviour, method);
                }
            }
        }

        /// <summary>
        /// Calls a callback by name, whatever its access, looking on base classes too. An exception
        /// is logged and the engine goes on, as the engine does.
        /// </summary>
        private static void Call(Behaviour behaviour, string method)
        {
            Type type = behaviour.GetType();
            string key = type.AssemblyQualifiedName + "." + method;
            if (!_callbacks.TryGetValue(key, out MethodInfo info))
            {
                for (Type current = type; current != null && info == null; current = current.BaseType)
                {
                    info = current.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                     BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }

                _callbacks[key] = info;
            }

            if (info != null)
            {
                Guard(() => info.Invoke(behaviour, null));
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Exception cause = exception is TargetInvocationException && exception.InnerException != null
                    ? exception.InnerException
                    : exception;
                Debug.Write("Exception", cause);
            }
        }

        /// <summary>
        /// Awake once, then OnEnable when the behaviour is enabled on an active object.
        /// </summary>
        internal static void Enable(Behaviour behaviour)
        {
            if (!behaviour.IsAwake)
            {
                behaviour.IsAwake = true;
                Call(behaviour, "Awake");
            }

            if (behaviour.IsDestroyed || behaviour.IsLive || !behaviour.isActiveAndEnabled)
            {
                return;
            }

            behaviour.IsLive = true;
            Call(behaviour, "OnEnable");
        }

        internal static void Disable(Behaviour behaviour, bool endCoroutines)
        {
            if (endCoroutines)
            {
                foreach (Coroutine coroutine in _coroutines.ToArray())
                {
                    if (coroutine.Owner == (object)behaviour)
                    {
                        StopCoroutine(coroutine);
                    }
                }
            }

            if (!behaviour.IsLive)
            {
                return;
            }

            behaviour.IsLive = false;
            Call(behaviour, "OnDisable");
        }

        internal static void HierarchyChanged(GameObject gameObject, bool wasActive)
        {
            if (!wasActive && gameObject.activeInHierarchy)
            {
                Activate(gameObject);
            }
            else if (wasActive && !gameObject.activeInHierarchy)
            {
                Deactivate(gameObject);
            }
        }

        internal static void Activate(GameObject gameObject)
        {
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                {
                    return;
                }

                if (component is Behaviour behaviour && !behaviour.IsDestroyed)
                {
                    Enable(behaviour);
                }
            }

            foreach (Transform child in gameObject.transform.Children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject gameObject)
        {
            foreach (Component component in gameObject.Components.ToArray())
            {
                if (component is Behaviour behaviour)
                {
                    Disable(behaviour, true);
                }
            }

            foreach (Transform child in gameObject.transform.Children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void DestroyGameObject(GameObject gameObject)
        {
            if (gameObject.IsDestroyed)
            {
                return;
            }

            Deactivate(gameObject);
            Component[] components = gameObject.GetComponentsInChildren<Component>(true);
            foreach (Component component in components)
            {
                if (component is Behaviour behaviour && behaviour.IsAwake)
                {
                    Call(behaviour, "OnDestroy");
                }
            }

            foreach (Component component in components)
            {
                component.IsDestroyed = true;
                component.gameObject.IsDestroyed = true;
            }

            gameObject.transform.Detach();
        }

        internal static void DestroyComponent(Component component)
        {
            if (component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + component.name + "'.");
                return;
            }

            if (component is Behaviour behaviour)
            {
                Disable(behaviour, true);
                if (behaviour.IsAwake)
                {
                    Call(behaviour, "OnDestroy");
                }
            }

            component.IsDestroyed = true;
            component.gameObject.Components.Remove(component);
        }

        /// <summary>
        /// Builds new objects and component instances mirroring the source tree, without callbacks;
        /// the map pairs each original with its clone.
        /// </summary>
        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, false);
            clone.SetActiveFlag(source.activeSelf);
            clone.transform.localPosition = source.transform.localPosition;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (Component component in source.Components)
            {
                if (!(component is Transform))
                {
                    var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                    clone.Attach(copy);
                    map[component] = copy;
                }
            }

            foreach (Transform child in source.transform.Children)
            {
                CloneTree(child.gameObject, map).transform.AttachTo(clone.transform);
            }

            return clone;
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine != null)
            {
                coroutine.IsDone = true;
                _coroutines.Remove(coroutine);
            }
        }

        /// <summary>
        /// Runs the routine up to its next yield and records what it waits for.
        /// </summary>
        private static void Step(Coroutine coroutine)
        {
            coroutine.LastFrame = Time.frameCount;
            bool running = false;
            Guard(() => running = coroutine.Routine.MoveNext());
            if (!running || coroutine.IsDone)
            {
                StopCoroutine(coroutine);
                return;
            }

            coroutine.Wait(coroutine.Routine.Current);
        }

        #endregion
    }
}
