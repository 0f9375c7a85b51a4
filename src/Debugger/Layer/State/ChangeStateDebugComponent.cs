/*
 * A debugger toggle that, when switched on, asks UIManager to change to the state named by its
 * string key.
 */
namespace Branevia.UI.Debugger.Layer.State
{
    using UI.Base;

    internal class ChangeStateDebugComponent : StateDebugComponent<string>
    {
        protected override void OnToggleStateChangedEvent(bool toggleState)
        {
            if (toggleState)
            {
                UIManager.Instance.ChangeState(_stateIndex);
            }
        }
    }
}
