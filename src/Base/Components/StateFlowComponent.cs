/*
 * On a left click, picks the next UI state from the configured flows and returns to it with its
 * remembered context. Every state change reported by the UIManager records the state just left,
 * along with the change's context and a rising sequence number. An injected message records a
 * state the same way, but with no context. The click gathers every target of each flow whose
 * source list holds a current state, then chooses the candidate that was left most recently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


namespace Branevia.UI.Base.Components
{
    using System.Collections.Generic.Extensions;
    using UnityEngine.UI;

    public class StateFlowComponent : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private List<Config.StateFlow> _stateFlowList;

        private int _stateChangeCount;
        /// <summary>
        /// Maps a state to the sequence number and context of the last time it was recorded as
        /// left; only the newest record per state is kept.
        /// </summary>
        private Dictionary<string, KeyValuePair<int, object>> _stateChangeMap;

        private void Awake()
        {
            AddListeners();

            _stateChangeMap = new Dictionary<string, KeyValuePair<int, object>>();
            _stateChangeCount = 0;
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }

        private void AddListeners()
        {
            UIManager.Instance.OnAfterViewStateChange += AfterViewStateChange;
            Messaging.MessageRouter.AddListener<StateFlowComponentInjectStateMessage>(HandleInjectFlowStateMessage);
        }

        private void RemoveListeners()
        {
            UIManager.Instance.OnAfterViewStateChange -= AfterViewStateChange;
            Messaging.MessageRouter.RemoveListener<StateFlowComponentInjectStateMessage>(HandleInjectFlowStateMessage);
        }

        /// <summary>
        ///     Not actually soon, or a change.
        /// 
        ///     The <see cref="StateFlowComponent._stateChangeMap"></see> should keep it's sequence and 
        ///     <see cref="StateFlowComponent._stateChangeCount"></see> does need to be incremented. 
        /// </summary>
        /// <param name="message"></param>
        private void HandleInjectFlowStateMessage(StateFlowComponentInjectStateMessage message)
        {
            IncludeChangeHistory(message.State, null);
        }

        private void AfterViewStateChange(string pFromState, string pToState, int pLayer, object pUiContext)
        {
            // Unity reports a destroyed component as null while the manager's event still holds
            // it, so it unsubscribes instead of recording.
            if (this == null)
            {
                RemoveListeners();
            }
            else
            {
                IncludeChangeHistory(pFromState, pUiContext);
            }
        }

        private void IncludeChangeHistory(string pFromState, object pUiContext)
        {
            // The counter rises before storing, so the first record gets 1 and outranks the 0 used
            // below for unrecorded candidates.
            _stateChangeCount++;
            _stateChangeMap[pFromState] = new KeyValuePair<int, object>(_stateChangeCount, pUiContext);
        }

        public virtual void OnPointerClick(PointerEventData pEventData)
        {
            if (pEventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            var possibleStates = new List<string>();
            foreach (var stateMap in _stateFlowList)
            {
                // A flow's targets are added once per matching current state, so the list may hold
                // duplicates, which do not change the outcome.
                foreach (var state in UIManager.Instance.CurrentStates)
                {
                    if (stateMap.FromStateList.Contains(state))
                    {
                        possibleStates.AddRange(stateMap.ToStateList);
                    }
                }
            }

            if (possibleStates.Count == 0)
            {
                Debug.LogError("Could not find a state to go to");
                return;
            }

            // Example: candidates [A, B, C], with A recorded at 2, B at 5 and C never recorded.
            // lastIndex starts at 2, B's 5 wins and C is skipped, so B is chosen. Ties keep the
            // earlier candidate because the test is strictly greater.
            var selectedState = possibleStates[0];
            var lastIndex = _stateChangeMap.ContainsKey(selectedState)
                ? _stateChangeMap[selectedState].Key
                : 0;
            foreach (var possibleState in possibleStates)
            {
                if (!_stateChangeMap.ContainsKey(possibleState)) continue;

                if (_stateChangeMap[possibleState].Key > lastIndex)
                {
                    lastIndex = _stateChangeMap[possibleState].Key;
                    selectedState = possibleState;
                }
            }

            // A recorded state is requested with its stored context. The first candidate is
            // requested without context only when none of the candidates has a record.
            if (_stateChangeMap.ContainsKey(selectedState))
            {
                UIManager.Instance.ChangeState(selectedState, false, _stateChangeMap[selectedState].Value);
            }
            else
            {
                UIManager.Instance.ChangeState(selectedState);
            }
        }
    }

    public class StateFlowComponentInjectStateMessage
    {
        public string State;
    }
}
