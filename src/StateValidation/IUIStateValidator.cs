/*
 * Checks a target state against the current per-layer states, and may rewrite the target by
 * reference.
 */
using System.Collections.Generic;

namespace Branevia.UI.StateValidation
{
	public interface IUIStateValidator
	{
		bool ValidateState(List<string> currentStateList, ref string targetState);
	}
}
