/*
 * Serializable string-to-string dictionary with only a parameterless constructor.
 */
using Branevia.DataStructures;
using System;

namespace Branevia.UI.Base.Data
{
	[Serializable]
	public class UIContext : StringStringDictionary
	{
		public UIContext ()
		{
		}
	}
}
