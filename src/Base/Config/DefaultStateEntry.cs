/*
 * Serializable pair of a layer number and one state name.
 */
using System;
using Branevia.UI.Debugger.State;
using Branevia.Pattern.Singleton;

namespace Branevia.UI.Base.Config
{
	[Serializable]
	public class DefaultStateEntry
	{
		public int Layer;
		public string State;

		public DefaultStateEntry (int pLayer, string pState)
		{
			Layer = pLayer;
			State = pState;
		}
	}
}
