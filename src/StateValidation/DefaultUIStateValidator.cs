/*
 * Accepts every state change: ValidateState returns true and leaves targetState untouched.
 */
namespace Branevia.UI.StateValidation
{
    using System.Collections.Generic;
    using Base;
    using Pattern.Singleton;
    using UnityEngine;

    public class DefaultUIStateValidator : IUIStateValidator
    {
        public bool ValidateState(List<string> currentStateList, ref string targetState)
        {
            return true;
        }
    }
}
