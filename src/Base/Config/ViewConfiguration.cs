/*
 * Per-view settings read by ViewAnimatorComponent: delays, trigger lists for intro, outro and
 * internal transitions, the exit state name, a disable mode and the states that show the view.
 */
using System.Collections.Generic;
using Branevia.UI.Debugger.State;
using Branevia.DataStructures;
using UnityEngine;

namespace Branevia.UI.Base.Config
{
    public class ViewConfiguration : MonoBehaviour
    {
		/// <summary>
		/// Static, so setting it affects every ViewConfiguration; while true, both delay properties
		/// return 0.
		/// </summary>
		public static bool IgnoreDelay = false;

        /// <summary>
        /// DoNothing is -1, so the rest count from 0: DisableObject 0, DisableCanvas 1, MoveToLimbo
        /// 2.
        /// </summary>
        public enum EDisableMode
        {
            DoNothing = -1,
            DisableObject,
            DisableCanvas,
            MoveToLimbo,
        }

        [SerializeField]
        private float                   _introDelay;

        [SerializeField]
        private float                   _outroDelay;

        [SerializeField]
        private List<StateTrigger>       _transitionIntroTriggers;

        [SerializeField]
        private List<StateTrigger>       _transitionOutroTriggers;

        [SerializeField]
        private List<StateTrigger>       _transitionInternalTriggers;

		public float                    IntroDelay { get { return IgnoreDelay ? 0.0f : _introDelay; } }
        public float                    OutroDelay { get { return IgnoreDelay ? 0.0f : _outroDelay; } }
        public string                   ExitState { get { return _exitState; } }
        public EDisableMode             DisableMode { get { return _disableMode; } }

        public List<StateTrigger>        TransitionIntroTriggers { get { return _transitionIntroTriggers; } }
        public List<StateTrigger>        TransitionOutroTriggers { get { return _transitionOutroTriggers; } }
        public List<StateTrigger>        TransitionInternalTriggers { get { return _transitionInternalTriggers; } }

        /// <summary>
        /// The animator state that the outro waits for on layer 0 before it counts as finished.
        /// </summary>
        [SerializeField]
        private string _exitState = "Exit";

        [SerializeField]
        private EDisableMode _disableMode = EDisableMode.DisableObject;

        [SerializeField] [UIState]
        private List<string> _showOnStateList;
        public List<string> ShowOnStateList { get { return _showOnStateList; } }

        public bool ContainsAnimation
        {
            get
            {
                // True if any of the three trigger lists has entries; Count is read on all three,
                // so each list must be assigned.
                return TransitionIntroTriggers.Count > 0 || TransitionOutroTriggers.Count > 0 || TransitionInternalTriggers.Count > 0;
            }
        }
    }
}
