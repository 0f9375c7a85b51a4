namespace Branevia.UI.Extension
{
    using Base;
    using Pattern.Singleton;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// This class dispatches an event on the UI event system whenever the UI Toggle Control changes its value. Drop it in your UI Scene use the available properties
    /// to set the event type explicitly. It picks the UI Toggle it is attached to.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleEventDispatcher : MonoBehaviour
    {
        [SerializeField] private string _eventType;
        
        private Toggle _toggle;
        private bool _isOn;
        
        private UIEventSystem _eventService;

        private void Awake()
        {
            _eventService = Singleton<UIEventSystem>.Instance;
            _toggle = GetComponent<Toggle>();
            if (_toggle == null)
            {
                Debug.LogError("Unable to find a Toggle");
                return;
            }

            _toggle.onValueChanged.AddListener(OnValueChanged);
            _isOn = _toggle.isOn;
        }

        /// <summary>
        /// Polls every frame so isOn changes made without the event still get dispatched.
        /// </summary>
        private void Update()
        {
            if (_toggle.isOn != _isOn)
            {
                OnValueChanged(_toggle.isOn);
            }
        }

        private void OnValueChanged(bool isOn)
        {
            // Only real changes are sent, so the listener and the poll never both dispatch one
            // change.
            if (_isOn != isOn)
            {
                _isOn = isOn;
                _eventService.DispatchEvent(_eventType, isOn);
            }
        }
    }
}
