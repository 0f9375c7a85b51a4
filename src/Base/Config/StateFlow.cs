using System;
using System.Collections.Generic;
using Branevia.UI.Debugger.State;
using Branevia.Pattern.Singleton;
using UnityEngine;

namespace Branevia.UI.Base.Config
{
	/// <summary>
	/// Class responsible to store an allowed transition between two states
	/// </summary>
	[Serializable]
	public class StateFlow
	{
		[SerializeField]
		private string _fromState = "";

		private string _fromStateUsed = "";

		private List<string> _fromStateList;

		[SerializeField]
		private string _toState = "";

		private string _toStateUsed = "";

		private List<string> _toStateList;

		/// <summary>
		/// Gets the list from states.
		/// </summary>
		/// <value>The list from states.</value>
		public List<string> FromStateList
		{
			get
			{
				// The cached list is rebuilt whenever the serialized text changes, so edits in the
				// Inspector are picked up at runtime.
				if (_fromState != _fromStateUsed)
				{
					_fromStateUsed = _fromState;
					// Input such as " A, ,B " gives ["A","B"]; blank entries are dropped.
					_fromStateList = TrimList(_fromState.Split(','));
				}
				// Covers the first call when both strings are still "", since no parse has
				// happened yet and the list would otherwise be null.
				return _fromStateList ?? ( _fromStateList = TrimList(_fromState.Split(',')));
			}
		}

		/// <summary>
		/// Gets the list to states.
		/// </summary>
		/// <value>The list to states.</value>
		public List<string> ToStateList
		{
			get
			{
				if (_toState != _toStateUsed)
				{
					_toStateUsed = _toState;
					_toStateList = TrimList(_toState.Split(','));
				}
				return _toStateList ?? (_toStateList = TrimList(_toState.Split(',')));
			}
		}

		/// <summary>
		/// Trims each comma-separated piece and drops empty ones, so an empty source string yields
		/// an empty list.
		/// </summary>
		private List<string> TrimList(string[] stringList)
		{
			List<string> newList = new List<string>();
			for (int i = 0; i < stringList.Length; i++)
			{
				string newState = stringList[i].Trim();
				if (!string.IsNullOrEmpty(newState))
					newList.Add(newState);
			}
			return newList;
		}
	}
}
