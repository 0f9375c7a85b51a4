/*
 * A debugger toggle that, when switched on, asks UIManager to disable the layer whose number it
 * holds.
 */
namespace Branevia.UI.Debugger.Layer.State
{
    using UI.Base;

    internal class DisableLayerDebugComponent : StateDebugComponent<int>
    {
        protected override void OnToggleStateChangedEvent(bool toggleState)
        {
            if (toggleState)
            {
                UIManager.Instance.DisableLayer(_stateIndex);
            }
        }
    }
}
