// Stand-in for the Unity engine, written for this project from the calls that its scripts make.
// It is not the engine: it keeps a scene of game objects in memory and runs their callbacks.

namespace UnityEngine
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in the engine.
    /// </summary>
    public class Object
    {
        private string _name;

        internal bool IsDestroyed { get; set; }

        public string name
        {
            get { return this is Component component ? component.gameObject.name : _name; }
            set
            {
                if (this is Component component)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = (object)a == null || a.IsDestroyed;
            bool bIsNull = (object)b == null || b.IsDestroyed;
            if (aIsNull || bIsNull)
            {
                return aIsNull && bIsNull;
            }

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object otherObject && this == otherObject;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Destroys a game object with its children, or one component, at once: OnDisable and
        /// OnDestroy run and the object then compares equal to null.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target == null)
            {
                return;
            }

            if (target is GameObject gameObject)
            {
                Engine.DestroyGameObject(gameObject);
            }
            else if (target is Component component)
            {
                Engine.DestroyComponent(component);
            }
        }

        /// <summary>
        /// Clones the whole game object tree of the original, copying serialized fields; references
        /// into the cloned tree point at the clones.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = Engine.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    SerializedFields.CopyFields(pair.Key, pair.Value, map);
                }
            }

            Engine.Roots.Add(clone);
            if (clone.activeInHierarchy)
            {
                Engine.Activate(clone);
            }

            return (T)map[original];
        }

        /// <summary>
        /// Returns the first component of the type on an active game object, or null.
        /// </summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Component component in Engine.AllComponents())
            {
                if (type.IsInstanceOfType(component) && component.gameObject.activeInHierarchy)
                {
                    return component;
                }
            }

            return null;
        }

        /// <summary>
        /// Keeps the root game object of the target across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? ((Component)target).gameObject;
            while (gameObject.transform.parent != null)
            {
                gameObject = gameObject.transform.parent.gameObject;
            }

            gameObject.KeptOnLoad = true;
        }
    }
}
