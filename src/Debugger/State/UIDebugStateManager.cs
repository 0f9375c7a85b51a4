namespace Branevia.UI.Debugger.State
{
    using System.Collections.Generic;

    /// <summary>
    /// This class is used to debug the UI, it will allow us to check on screen current states and change to the ones we need
    /// </summary>
    public class UIDebugStateManager
    {
        /// <summary>
        /// Holds each enabled debug state at most once.
        /// </summary>
        private readonly List<EUIDebugState> _debugList;

        private UIDebugStateManager()
        {
            _debugList = new List<EUIDebugState>();
        }

        /// <summary>
        /// Use to enable a particular debug.
        /// </summary>
        /// <param name="uiDebugState">State to enable</param>
        public void EnableDebug(EUIDebugState uiDebugState)
        {
            // Skips duplicates, so one DisableDebug call always clears a state.
            if (!_debugList.Contains(uiDebugState))
            {
                _debugList.Add(uiDebugState);
            }
        }

        /// <summary>
        /// Use to disable a particular debug.
        /// </summary>
        /// <param name="uiDebugState">State to be disabled</param>
        public void DisableDebug(EUIDebugState uiDebugState)
        {
            if (_debugList.Contains(uiDebugState))
            {
                _debugList.Remove(uiDebugState);
            }
        }

        /// <summary>
        /// Use to check whether this debug state is enabled.
        /// </summary>
        /// <param name="uiDebugState">State to be checked</param>
        /// <returns></returns>
        internal bool IsDebugEnabled(EUIDebugState uiDebugState)
        {
            return _debugList.Contains(uiDebugState);
        }
    }
}
