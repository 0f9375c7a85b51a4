// Stand-in for the Unity engine, written for this project from the calls that its scripts make.

namespace UnityEngine.SceneManagement
{
    using System;
    using System.Collections.Generic;

    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal Scene(string name)
        {
            this.name = name;
        }

        public string name { get; }

        /// <summary>
        /// The root objects of the scene, those kept by DontDestroyOnLoad left out.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            return Engine.Roots.FindAll(root => !root.KeptOnLoad).ToArray();
        }
    }

    /// <summary>
    /// One loaded scene at a time, holding the objects that the host builds.
    /// </summary>
    public static class SceneManager
    {
        private static Scene _activeScene = new Scene("Scene");

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        /// <summary>
        /// Destroys every root object not kept by DontDestroyOnLoad, then raises sceneUnloaded and
        /// sceneLoaded. The host builds the new scene's objects afterwards.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Scene unloaded = _activeScene;
            foreach (GameObject root in unloaded.GetRootGameObjects())
            {
                UnityEngine.Object.Destroy(root);
            }

            sceneUnloaded?.Invoke(unloaded);
            _activeScene = new Scene(sceneName);
            sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            _activeScene = new Scene("Scene");
        }
    }
}
