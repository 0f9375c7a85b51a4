namespace Branevia.UI.Extension
{
    using UnityEngine;

    /// <summary>
    /// This class setups a toggle control to fire a Animation Transition. Drop it in your UI Scene use the available properties
    /// to set the ToggleTransition and specify the enable/disableTrigger explicitly. If no enable/disableTrigger is specified,
    /// nothing is fired for that state.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class ToggleEventListenerOnAnimator : ToggleEventListener<Animator, EventTypeListenerString>
    {
        protected override void ExecuteOnBehaviour(EventTypeListenerString eventTypeListener)
        {
            // Fires only when a trigger name is set and the Animator is initialized; otherwise the
            // event is dropped.
            if (!string.IsNullOrEmpty(eventTypeListener.OnBehavior) && _target.isInitialized)
            {
                _target.SetTrigger(eventTypeListener.OnBehavior);
            }
        }

        protected override void ExecuteOffBehaviour(EventTypeListenerString eventTypeListener)
        {
            if (!string.IsNullOrEmpty(eventTypeListener.OffBehavior) && _target.isInitialized)
            {
                _target.SetTrigger(eventTypeListener.OffBehavior);
            }
        }
    }
}
