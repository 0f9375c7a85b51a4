namespace Branevia.UI.Extension
{
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// This class sets up animation transitions for the UI Dropdown Control. Drop it in your UI Scene use the available properties
    /// to set the animation triggers explicitly. If it is attached to a UI Dropdown, this will automatically pick that.
    /// </summary>
    [RequireComponent(typeof(Dropdown))]
    [RequireComponent(typeof(Animator))]
    public class DropdownAnimatorTrigger
        : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerClickHandler, ISelectHandler
    {
        private Animator _animator;

        [SerializeField] private string _active;
        [SerializeField] private string _normal;
        [SerializeField] private string _highlight;
        [SerializeField] private string _pressed;

        /// <summary>
        /// Bit flags from DropdownState; several can be set at once, e.g. PointerOver|PointerDown =
        /// 6.
        /// </summary>
        private int _dropdownState;
        private Coroutine _currentCoroutine;
        private string _currentTrigger;

        public DropdownAnimatorTrigger()
        {
            _dropdownState = (int)DropdownState.None;
        }

        private int SetState(DropdownState state) { return _dropdownState = _dropdownState | (int)state; }

        private int UnsetState(DropdownState state) { return _dropdownState = _dropdownState & ~(int)state; }

        /// <summary>
        /// True if any bit of state is set in the flags.
        /// </summary>
        private bool IssetState(DropdownState state) { return (_dropdownState & (int)state) > 0; }

        private void Awake()
        {
            _currentTrigger = "";
            _animator = GetComponent<Animator>();
            _dropdownState = (int)DropdownState.None;
        }
        
        /// <summary>
        /// OnPointerEnter is called when the mouse hovers over the Selectable.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            SetState(DropdownState.PointerOver);
            UpdateState();
        }

        /// <summary>
        /// OnPointerExit is called when the mouse stops hovering over the Selectable.
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerExit(PointerEventData eventData)
        {
            UnsetState(DropdownState.PointerOver);
            UnsetState(DropdownState.PointerDown);
            UpdateState();
        }

        /// <summary>
        /// Called when a press occurs
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            SetState(DropdownState.PointerDown);
            UpdateState();
        }

        /// <summary>
        /// Called when a release occurs
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            // The active flag stays set until OnSelect clears it, and until then it outranks hover
            // and press.
            SetState(DropdownState.DropdownActive);
            UpdateState();
        }

        /// <summary>
        /// OnSelect is called before OnPointerEnter when the UI element is selected
        /// </summary>
        /// <param name="eventData"></param>
        public void OnSelect(BaseEventData eventData)
        {
            // Clears all three flags, so the next update picks the normal trigger.
            UnsetState(DropdownState.PointerOver);
            UnsetState(DropdownState.PointerDown);
            UnsetState(DropdownState.DropdownActive);
            UpdateState();
        }

        private void StartTrigger(string trigger)
        {
            // Stops any pending dispatch so only the latest trigger fires.
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }

            _currentCoroutine = StartCoroutine(DispatchTrigger(trigger));
        }

        private IEnumerator DispatchTrigger(string trigger)
        {
            // Waits one frame at a time while layer 0 is still in a state named like the trigger,
            // so the trigger is not set again mid-animation.
            while (_animator.GetCurrentAnimatorStateInfo(0).IsName(trigger))
            {
                yield return null;
            }

            _animator.SetTrigger(trigger);
        }

        /// <summary>
        /// Picks the trigger for the current state and starts it if it changed
        /// </summary>
        private void UpdateState()
        {
            String newDropdownState = null;
            // Priority: active, then pressed, then highlight, then normal.
            if (IssetState(DropdownState.DropdownActive))
            {
                newDropdownState = _active;
            }
            else if (IssetState(DropdownState.PointerDown))
            {
                newDropdownState = _pressed;
            }
            else if (IssetState(DropdownState.PointerOver))
            {
                newDropdownState = _highlight;
            }
            else
            {
                newDropdownState = _normal;
            }

            // An empty trigger name fires nothing and keeps the previous trigger.
            if (!string.IsNullOrEmpty(newDropdownState))
            {
                // The same trigger is not started twice in a row.
                if (_currentTrigger != newDropdownState)
                {
                    _currentTrigger = newDropdownState;
                    StartTrigger(newDropdownState);
                }
            }
        }

        private enum DropdownState
        {
            None = 0,
            DropdownActive = 1,
            PointerOver = 2,
            PointerDown = 4,
        }
    }
}
