namespace Branevia.UI.Base
{
    /// <summary>
    ///		This is the base class that must be inherited when creating a new view.
    /// </summary>
    /// <remarks>
    ///		Any logic like event listeners should be added on Start, in the extending class.
    /// </remarks>
    /// <typeparam name="TC">
    ///		This specifies what precise controller class will be used to manipulate the view.
    /// </typeparam>
    public abstract class BaseView<TC> : AbstractView where TC : BaseController
    {
        /// <summary>
        /// Controller bound to this <see cref="BaseView{TC}"/>
        /// </summary>
        protected TC _controller { get; private set; }

        /// <summary>
        /// Binds the manager, to connect this <see cref="BaseView{TC}"/> to the UI logic
        /// </summary>
        internal override void BindManager()
        {
            // Bind is given this view and returns the controller of type TC that the view keeps.
            _controller = UIManager.Instance.Bind<TC>(this);
        }
    }
}
