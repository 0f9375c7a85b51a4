namespace Branevia.UI.Extension
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// This class setups a toggle control to fire another toggle. Drop it in your UI Scene use the available properties
    /// to Switch a desired toggle value.
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleEventListenerOnToggle : ToggleEventListener<Toggle, EventTypeListenerToggleBehaviour>
    {
        protected override void ExecuteOnBehaviour(EventTypeListenerToggleBehaviour eventTypeListener)
        {
            // NONE leaves the switch as it is; any other value sets isOn true only for ON.
            if (!eventTypeListener.OnBehavior.Equals(EToggleBehavior.NONE))
            {
                _target.isOn = eventTypeListener.OnBehavior.Equals(EToggleBehavior.ON);
            }
        }

        protected override void ExecuteOffBehaviour(EventTypeListenerToggleBehaviour eventTypeListener)
        {
            if (!eventTypeListener.OffBehavior.Equals(EToggleBehavior.NONE))
            {
                _target.isOn = eventTypeListener.OffBehavior.Equals(EToggleBehavior.ON);
            }
        }
    }
}
