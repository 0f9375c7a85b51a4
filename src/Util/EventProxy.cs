namespace Branevia.Util
{
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// Runs coroutines on a game object of its own, kept across scene loads, so that they go on
    /// while the object that asked for them is inactive.
    /// </summary>
    public static class EventProxy
    {
        private static Runner _runner;

        /// <summary>
        /// False once the proxy's game object is gone; the next use makes a new one.
        /// </summary>
        public static bool InstanceExists
        {
            get { return _runner != null; }
        }

        public static Coroutine StartCoroutine(IEnumerator routine)
        {
            return GetRunner().StartCoroutine(routine);
        }

        public static void StopCoroutine(Coroutine routine)
        {
            GetRunner().StopCoroutine(routine);
        }

        private static Runner GetRunner()
        {
            if (_runner == null)
            {
                var gameObject = new GameObject("EventProxy");
                Object.DontDestroyOnLoad(gameObject);
                _runner = gameObject.AddComponent<Runner>();
            }

            return _runner;
        }

        /// <summary>
        /// The behaviour that the coroutines run on.
        /// </summary>
        private sealed class Runner : MonoBehaviour
        {
        }
    }
}
