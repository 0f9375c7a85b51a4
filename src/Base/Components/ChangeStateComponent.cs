/*
 * Requests a UI state change when this object is clicked or submitted, and keeps a remembered
 * target state in step with the UIManager. Awake subscribes to the manager's after-change event
 * and starts the target at _state. Each later change into a state from _possibleStateList replaces
 * the target and its context. Execute, OnEnable and the simulated clicks all request that
 * remembered target. Update can also force a grouped Toggle to match whether the target is among
 * the current states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Branevia.UI.Base.Components
{
    using UnityEngine.EventSystems;

    public class ChangeStateComponent : MonoBehaviour, IPointerClickHandler, ISubmitHandler
    {
        [SerializeField]
        private string _state;

        [SerializeField]
        private List<string> _possibleStateList;

        [SerializeField]
        private bool _dispatchClick;

        [SerializeField]
        private bool _dispatchOnEnable;

        /// <summary>
        ///     Force <see cref="Toggle"/> states to be synchronized with current <see cref="UIManager.CurrentStates"/>.
        /// </summary>
        [SerializeField]
        private bool _forceStateSync;

        private string _lastState;
        private object _lastContext;

        private Toggle _toggle;
        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _toggle = GetComponent<Toggle>();

            AddListeners();

            _lastState = _state;
            _lastContext = null;
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void OnEnable()
        {
            if (!_dispatchOnEnable)
            {
                return;
            }

            // The remembered target is requested again only once the manager holds at least one
            // current state, so enabling the object before any state exists changes nothing.
            if (UIManager.Instance.CurrentStates.Count > 0)
            {
                UIManager.Instance.ChangeState(_lastState, false, _lastContext);
            }
        }

        private void Update()
        {
            if (!_forceStateSync ||
                _toggle == null ||
                _toggle.group == null)
            {
                return;
            }

            // Nothing to do when the toggle already agrees: it is on while the target is current,
            // or off while it is not.
            if (UIManager.Instance.CurrentStates.Contains(_lastState) == _toggle.isOn)
            {
                return;
            }

            // A toggle that is on while its target is not current turns the whole group off. A
            // toggle that is off while its target is current is switched on.
            if (_toggle.isOn)
            {
                // synchronization failed and some other toggle is active, disable all toggles
                _toggle.group.SetAllTogglesOff();
            }
            else
            {
                // toggle to check to trigger the state, the toggle group will make sure other toggles changes aswell
                _toggle.isOn = !_toggle.isOn;
            }
        }

        private void AddListeners()
        {
            UIManager.Instance.OnAfterViewStateChange += AfterViewStateChange;
        }

        private void RemoveListeners()
        {
            UIManager.Instance.OnAfterViewStateChange -= AfterViewStateChange;
        }

        private void AfterViewStateChange(string pFromState, string pToState, int pLayer, object pUiContext)
        {
            // Unity's null check is true for destroyed components still held by the event; the
            // method stops after unsubscribing.
            if (this == null)
            {
                RemoveListeners();
                return;
            }

            // The target is remembered even when the object is inactive or click dispatch is off,
            // so a later enable or click requests the newest listed state with the context of that
            // change.
            if (_possibleStateList.Contains(pToState))
            {
                _lastState = pToState;
                _lastContext = pUiContext;
            }

            // A click is simulated only while the object is active in the hierarchy, the new state
            // is _state or a listed one, and _dispatchClick is set.
            if (!gameObject.activeInHierarchy
                || (!_state.Equals(pToState) && !_possibleStateList.Contains(pToState)) ||
                !_dispatchClick)
            {
                return;
            }

            var components = GetComponents<IPointerClickHandler>();
            if (components == null || components.Length <= 0)
            {
                return;
            }

            // The fake event is a left click, so it passes the button check in OnPointerClick
            // handlers such as this component's own.
            var eventData = new PointerEventData((EventSystem) FindObjectOfType(typeof (EventSystem)))
            {
                button = PointerEventData.InputButton.Left
            };

            // Force execution of this component's actions
            foreach (var component in components)
            {
                // This loop includes this component itself, whose OnPointerClick runs Execute and
                // requests _lastState again.
                component.OnPointerClick(eventData);
            }
        }

        protected virtual void Execute()
        {
            // Because && binds tighter than ||, a Toggle must be on and interactable. Without a
            // Toggle, the change needs either no Button or an interactable one.
            if (_toggle != null && _toggle.isOn && _toggle.IsInteractable()
                || _toggle == null && (_button == null || _button.IsInteractable()))
            {
                UIManager.Instance.ChangeState(_lastState, false, _lastContext);
            }
        }


        public void OnPointerClick(PointerEventData pEventData)
        {
            if (pEventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            Execute();
        }

        /// <summary>
        /// Submit input takes the same path as a left click, with no button check.
        /// </summary>
        public void OnSubmit(BaseEventData eventData)
        {
            Execute();
        }
    }
}
