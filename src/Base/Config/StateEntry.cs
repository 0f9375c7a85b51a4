/*
 * Serializable pair of a layer and its state names; EmptyStateName is the sentinel that trigger
 * matching treats as matching any state.
 */
using System;
using System.Collections.Generic;
using Branevia.UI.Debugger.State;
using Branevia.Pattern.Singleton;

namespace Branevia.UI.Base.Config
{
    [Serializable]
    public class StateEntry
	{
        public const string EmptyStateName = "NONE";
        public int Layer;
        public List<string> StateList;

        internal StateEntry(int pLayer, List<string> pState)
        {
            Layer = pLayer;
            StateList = pState;
        }
    }
}
