namespace Branevia.Util
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public static class GameObjectUtils
    {
        /// <summary>
        /// Adds every T of the loaded scene to the list, those on inactive objects included.
        /// </summary>
        public static void FindObjectsOfTypeIncludeDisabled<T>(List<T> result)
        {
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                result.AddRange(root.GetComponentsInChildren<T>(true));
            }
        }
    }
}
