// Stand-in for the Unity engine, written for this project from the calls that its scripts make.
// It plays no animation: the host gives the parameter list, reads the triggers that fired, and
// calls Play when an animation would reach a state.

namespace UnityEngine
{
    using System.Collections.Generic;

    /// <summary>
    /// Keeps parameters, fired triggers and the current state of layer 0.
    /// </summary>
    public class Animator : Behaviour
    {
        /// <summary>
        /// The names of the parameters, in place of a controller asset.
        /// </summary>
        [SerializeField]
        private List<string> _parameters = new List<string>();

        private readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        private string _stateName;

        /// <summary>
        /// Every trigger set while the animator was playing, in order; for the host to read.
        /// </summary>
        public readonly List<string> FiredTriggers = new List<string>();

        /// <summary>
        /// True while the animator is active and enabled.
        /// </summary>
        public bool isInitialized
        {
            get { return isActiveAndEnabled; }
        }

        public int parameterCount
        {
            get { return _parameters.Count; }
        }

        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }

        public AnimatorControllerParameter GetParameter(int index)
        {
            return new AnimatorControllerParameter(_parameters[index]);
        }

        /// <summary>
        /// An inactive animator is not playing, so the trigger is refused with a warning.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (!isInitialized)
            {
                Debug.LogWarning("Animator is not playing an AnimatorController: trigger " + name + " ignored");
                return;
            }

            FiredTriggers.Add(name);
        }

        public void SetBool(int id, bool value)
        {
            _bools[id] = value;
        }

        public bool GetBool(int id)
        {
            return _bools.TryGetValue(id, out bool value) && value;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_stateName);
        }

        /// <summary>
        /// Puts layer 0 in the named state; the host calls it when an animation reaches it.
        /// </summary>
        public void Play(string stateName)
        {
            _stateName = stateName;
        }

        /// <summary>
        /// A disabled animator goes back to its default state.
        /// </summary>
        private void OnDisable()
        {
            _stateName = null;
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string _stateName;

        internal AnimatorStateInfo(string stateName)
        {
            _stateName = stateName;
        }

        public bool IsName(string name)
        {
            return _stateName != null && _stateName == name;
        }
    }

    public class AnimatorControllerParameter
    {
        internal AnimatorControllerParameter(string name)
        {
            this.name = name;
        }

        public string name { get; }
    }
}
