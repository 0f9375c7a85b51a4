namespace Branevia.UI.Extension
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// This class setups a Toggle control to drive the "isOn" bool parameter of an Animator on the same object.
    /// Drop it in your UI Scene next to a Toggle and an Animator that has an "isOn" parameter.
    /// </summary>
    public class ToggleTrigger : MonoBehaviour
    {
        private Toggle _toggle;
        private Animator _animator;
        /// <summary>
        /// The parameter is hashed once and shared by every instance.
        /// </summary>
        private static readonly int _animatorParamIsOn = Animator.StringToHash ("isOn");

        private void Awake()
        {
            _toggle = GetComponent<Toggle>();
            if (_toggle == null)
            {
                Debug.LogError("Unable to find a Toggle");
                return;
            }

            _animator = GetComponent<Animator>();
            if (_animator == null)
            {
                Debug.LogError("Unable to find a Animator");
                return;
            }

            bool hasTransition = false;
            for (var i = 0; i < _animator.parameterCount; i++)
            {
                if (_animator.GetParameter(i).name.Equals("isOn"))
                {
                    hasTransition = true;
                    break;
                }
            }

            // A missing parameter is only logged; the listener is still added.
            if (!hasTransition)
            {
                Debug.LogError("Could not find IsOn parameter on animator");
            }

            _toggle.onValueChanged.AddListener(OnValueChanged);
        }

        private void Update()
        {
            // Polls each frame so the Animator catches up with isOn changes made without an event,
            // or made before it was initialized.
            if (_animator.isInitialized)
            {
                if (_toggle.isOn != _animator.GetBool(_animatorParamIsOn))
                {
                    OnValueChanged(_toggle.isOn);
                }
            }
        }

        private void OnValueChanged(bool isOn)
        {
            if (_animator.isInitialized)
            {
                // The bool is written only when it differs.
                if (_animator.GetBool(_animatorParamIsOn) != isOn)
                {
                    _animator.SetBool(_animatorParamIsOn, isOn);
                }
            }
        }
    }
}
