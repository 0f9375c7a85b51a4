/*
 * Declares a PropertyAttribute with no members, so it carries no data beyond its presence.
 */
using UnityEngine;

namespace Branevia.UI.Base
{
    public class UIStateAttribute : PropertyAttribute
	{
	}
}
