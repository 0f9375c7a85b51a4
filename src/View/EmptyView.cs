/*
 * Declares a sealed view with no members, typed to the base controller.
 */
using Branevia.UI.Base;

namespace Branevia.UI.View
{
    public sealed class EmptyView : BaseView<BaseController> { }
}
