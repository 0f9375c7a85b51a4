/*
 * Acts as a back button. It stacks each state left that appears in _possibleStateList, together
 * with the context of that change. A left click pops the top entry and asks the UIManager to
 * return to it with that context. Disabling the object clears the history.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Branevia.UI.Base.Components
{
    using System.Collections.Generic.Extensions;

    public class StateStackComponent : MonoBehaviour, IPointerClickHandler
    {
        private Stack<KeyValuePair<string, object>> _stateStack;

        private static readonly KeyValuePair<string, object> _defaultContext = default(KeyValuePair<string, object>);

        [SerializeField]
        private List<string> _possibleStateList;

        /// <summary>
        /// Holds the entry just popped so that the change it triggers is not pushed back onto the
        /// stack.
        /// </summary>
        private KeyValuePair<string, object> _lastRemovedState = _defaultContext;

        private void Awake()
        {
            AddListeners();

            _stateStack = new Stack<KeyValuePair<string, object>>(10);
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
            if (this == null)
            {
                RemoveListeners();
                return;
            }

            var newState = new KeyValuePair<string, object>(pToState, pUiContext);

            // Example: popping (Menu, ctx) requests Menu with ctx. The resulting change reports
            // Menu with ctx, which equals _lastRemovedState, so the state being left is not pushed
            // and repeated clicks keep stepping back. Every skipped change also clears the marker.
            if (!_possibleStateList.Contains(pFromState) || newState.Equals(_lastRemovedState))
            {
                // Invalidate last removed state
                _lastRemovedState = _defaultContext;
                return;
            }

            // Pushes the state that was left, with the context of the change.
            _stateStack.Push(new KeyValuePair<string, object>(pFromState, pUiContext));
        }

        public void OnPointerClick(PointerEventData pEventData)
        {
            if (pEventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            var poppedState = Pop();
            // An empty stack yields the default pair, so the click requests nothing.
            if (!_defaultContext.Equals(poppedState))
            {
                UIManager.Instance.ChangeState(poppedState.Key, false, poppedState.Value);
            }
        }

        private KeyValuePair<string, object> Pop()
        {
            return _stateStack.Count == 0
                ? (_lastRemovedState = _defaultContext)
                : (_lastRemovedState = _stateStack.Pop());
        }

        private void OnDisable()
        {
            _stateStack.Clear();
        }
    }
}
