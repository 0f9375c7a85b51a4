/*
 * Base for the debugger's toggle rows: Config stores a key of type T and a label, and each
 * subclass decides what switching the toggle does with that key.
 */
namespace Branevia.UI.Debugger.Layer.State
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    internal abstract class StateDebugComponent<T> : MonoBehaviour
    {
        /// <summary>
        /// Key that subclasses pass to UIManager; it is set only by Config.
        /// </summary>
        protected T _stateIndex;
        [SerializeField] private Toggle _stateToggle;
        [SerializeField] private Text _buttonText;

        private void Awake()
        {
            if (_stateToggle == null)
            {
                Debug.LogError("State Toggle not serialized");
                Destroy(this);
                return;
            }

            if (_buttonText == null)
            {
                Debug.LogError("State Text not serialized");
                Destroy(this);
                return;
            }

            _stateToggle.isOn = false;
        }

        /// <summary>
        /// Listeners are removed first so that setting isOn here does not reach UIManager and
        /// repeated calls do not stack handlers; the handler is attached again only after isOn is
        /// set.
        /// </summary>
        public void Config(T componentIndex, string componentText, bool stateActive)
        {
            _stateToggle.onValueChanged.RemoveAllListeners();

            _stateIndex = componentIndex;
            _buttonText.text = componentText;
            // A false stateActive leaves the toggle's current value as it is.
            if (stateActive)
            {
                _stateToggle.isOn = true;
            }

            _stateToggle.onValueChanged.AddListener(OnToggleStateChangedEvent);
        }

        protected abstract void OnToggleStateChangedEvent(bool toggleState);
    }
}
