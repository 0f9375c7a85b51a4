namespace Branevia.UI.Debugger
{
    using System.Collections.Generic;
    using Base;
    using Base.Config;

    /// <summary>
    /// Drives the debug panel, rebuilding it after every screen change while it is visible.
    /// </summary>
    internal class StateDebuggerController : BaseController
    {
        private StateDebuggerView _localView => _view[0] as StateDebuggerView;

        public StateDebuggerController()
        {
            // Subscribes on construction; DisableController unsubscribes, so call it to stop
            // updates.
            AddListeners();
        }

        public override void DisableController()
        {
            base.DisableController();
            RemoveListeners();
        }

        private void AddListeners()
        {
            UIManager.Instance.OnAfterViewStateChange += AfterViewStateChange;
        }

        private void RemoveListeners()
        {
            UIManager.Instance.OnAfterViewStateChange -= AfterViewStateChange;
        }

        internal override void RegisterView(AbstractView pView)
        {
            var view = pView.GetComponent<ViewConfiguration>();
            //make the view show on the debug state of the UIManager
            if (!view.ShowOnStateList.Contains(UIManager.Instance.DebugState))
            {
                // Adds the debug state to the view's screen list so switching to it shows the
                // panel; the check avoids adding it twice.
                view.ShowOnStateList.Add(UIManager.Instance.DebugState);
            }

            base.RegisterView(pView);
        }

        private void AfterViewStateChange(string previousState, string currentState, int layer, object pUiContext)
        {
            // Skips the rebuild while hidden; OnHide clears the rows instead.
            if (IsViewVisible)
            {
                PopulateView();
            }
        }

        public override void OnHide(AbstractView pView)
        {
            ClearView();
        }

        private void ClearView()
        {
            _localView.ClearLayers();
        }

        public override void OnShow(AbstractView pView)
        {
        }

        private void PopulateView()
        {
            /*
             * Flatten a state map for easier working
             * state -> layer
             */
            var possibleStateMap = UIManager.Instance.PossibleStateMap;
            /*
             * Flatten a layer set for easier working
             * layer
             */
            var layerHashset = new HashSet<int>(possibleStateMap.Values);
            /*
             * Current states set for easier working
             * state
             */
            var currentStates = UIManager.Instance.CurrentStates;
            // Each distinct layer that has at least one screen gets one row.
            foreach (var layer in layerHashset)
            {
                // Negative layers are skipped and get no row.
                if (layer < 0)
                {
                    continue;
                }

                //fetch all possible states from current layer
                var possibleStates = PossibleStates(layer, possibleStateMap);
                var enabledIndex = -1;
                // Takes the first current screen found on this layer; -1 if none belongs to it.
                foreach (var currentState in currentStates)
                {
                    enabledIndex = possibleStates.IndexOf(currentState);
                    if (enabledIndex >= 0)
                    {
                        break;
                    }
                }

                //create state component in this layer with possible states and selected state
                _localView.CreateLayer(layer, "Layer " + layer, possibleStates, enabledIndex);
            }
        }

        /// <summary>
        /// Will select all the possibleStates from this layer
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="possibleStateMap"></param>
        /// <returns></returns>
        private List<string> PossibleStates(int layer, Dictionary<string, int> possibleStateMap)
        {
            // Order follows the dictionary's enumeration, and enabledIndex refers to this order.
            var possibleStates = new List<string>();
            foreach (var keyPair in possibleStateMap)
            {
                if (keyPair.Value == layer)
                {
                    possibleStates.Add(keyPair.Key);
                }
            }

            return possibleStates;
        }

        /// <summary>
        /// This method will show the debugger
        /// </summary>
        internal void ShowMe()
        {
            // Shows the panel by switching to the debug state its view was registered under.
            UIManager.Instance.ChangeState(UIManager.Instance.DebugState);
        }

        /// <summary>
        /// This method will hide the debugger
        /// </summary>
        internal void HideMe()
        {
            // Hides the panel by turning off the layer reserved for the debug state.
            UIManager.Instance.DisableLayer(UIManager.DebugLayerIndex);
        }
    }
}
