/*
 * Serializable rule that names an Animator trigger, along with comma-separated from and to state
 * strings. Each state list is split on commas, trimmed, and stripped of empty items, so " A, ,B"
 * yields A and B.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Branevia.UI.Base.Config
{
    [Serializable]
    public class StateTrigger
    {
        [SerializeField]
        public string Trigger;

        [SerializeField]
        private string FromState;
        private List<string> _fromStateList;

        [SerializeField]
        private string ToState;
        private List<string> _toStateList;

        public List<string> FromStateList
        {
            // Built on first read and cached; an empty string gives an empty list, which matching
            // treats as any state.
            get { return _fromStateList ?? ( _fromStateList = TrimList(FromState.Split(','))); }
        }

        public List<string> ToStateList
        {
            get { return _toStateList ?? (_toStateList = TrimList(ToState.Split(','))); }
        }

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
