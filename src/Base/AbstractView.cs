namespace Branevia.UI.Base
{
    #region using statements

    using System;
    using Components;
    using Config;
    using JetBrains.Annotations;
    using UnityEngine;
    using UnityEngine.Serialization;
    using Util;

    #endregion

    /// <summary>
    /// Default arguments for 'show' and 'hide' actions of a 'view' element
    /// </summary>
    public class VisibilityChangedEventArgs : EventArgs
    {
        #region Variables

        /// <summary>
        /// If this 'view' element is visible
        /// </summary>
        [UsedImplicitly]
        internal readonly bool IsVisible;

        #endregion


        #region Public Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isVisible">If visible</param>
        public VisibilityChangedEventArgs(bool isVisible)
        {
            IsVisible = isVisible;
        }

        #endregion
    }

    /// <summary>
    /// AbstractView 
    /// </summary>
    [RequireComponent(typeof (ViewConfiguration))]
    public abstract class AbstractView : MonoBehaviour
    {
        #region Events

        /// <summary>
        /// Event triggered when the 'view' element visibility changes.
        /// Used to add/remove listeners on controllers.
        /// </summary>
        public event EventHandler<VisibilityChangedEventArgs> VisibilityChange;

        /// <summary>
        /// Occurs when [transition starting].
        /// Triggered before a transition between states trigger 
        /// </summary>
        public event EventHandler TransitionStarting;

        /// <summary>
        /// Kept only so old callers fail to compile with a pointer to the replacement; marked as an
        /// error, so it can never be used.
        /// </summary>
        [Obsolete("Use the \"Visibility Change\" event instead.", true)]
        public event Action<AbstractView, bool> OnVisibilityChange;

        #endregion

        #region Editor Variables

        /// <summary>
        /// FormerlySerializedAs keeps values saved under the old field name, so renaming this field
        /// again needs another such attribute.
        /// </summary>
        [SerializeField]
        [FormerlySerializedAs("UseUnscaledTime")]
        [UsedImplicitly]
        protected bool _useUnscaledTime = true;

        #endregion


        #region Variables

        /// <summary>
        /// 'context' of the current state of the application.
        /// Used to determine which element of the UI should show,
        /// and which of them should hide.
        /// </summary>
        // Generics are not supported in the hierarchy
        public object Context { get; private set; }

        /// <summary>
        /// If this 'view' element is currently playing an hide animation
        /// </summary>
        internal bool IsPlayingHideAnimation
        {
            // HasValue is checked first so that asking a never-animated view whether it is hiding
            // adds no ViewAnimatorComponent.
            get { return _viewAnimator.HasValue && _viewAnimator.Value.IsPlayingHideAnimation; }
        }

        /// <summary>
        /// If this view is currently enabled in the scene
        /// </summary>
        internal bool IsVisible
        {
            // Only the last requested state counts: a view told to show reports visible even while
            // its intro animation is still playing.
            get { return _lastViewState == EViewState.Shown; }
        }

        /// <summary>
        /// Configuration components of this 'view' element
        /// </summary>
        private readonly LazyObject<ViewConfiguration> _configuration;

        /// <summary>
        /// Component used to animate transitions on the 'show' and 'hide' states
        /// </summary>
        private readonly LazyObject<ViewAnimatorComponent> _viewAnimator;

        /// <summary>
        /// Last state rendered into the scene
        /// </summary>
        private EViewState _lastViewState = EViewState.None;

        /// <summary>
        /// Saves scale if this view is hidden by moving away
        /// in the Z axis.
        /// </summary>
        private float _savedZ;

        /// <summary>
        /// States that shows this view in the scene
        /// </summary>
        private enum EViewState
        {
            /// <summary>
            /// None is the start value, so the first ApplyViewState always runs either Show or
            /// Hide, since None is neither Shown nor Hidden.
            /// </summary>
            None,
            Shown,
            Hidden
        }

        #endregion


        /// <summary>
        /// Constructor, prepares the lazy access to the configuration and animator components
        /// </summary>
        protected AbstractView()
        {
            // Lazy because GetComponent cannot be called from a MonoBehaviour constructor; the
            // lookup runs on first use instead.
            _configuration = new LazyObject<ViewConfiguration>(GetComponent<ViewConfiguration>);
            // The animator is created lazily and subscribed to only once, inside
            // InitializeViewAnimatorComponent.
            _viewAnimator = new LazyObject<ViewAnimatorComponent>(InitializeViewAnimatorComponent);
        }


        #region UI Animation

        /// <summary>
        /// Bind this <see cref="AbstractView"/> to the UIManager, so the UI can be controlled
        /// by states.
        /// </summary>
        internal abstract void BindManager();

        #endregion


        #region MonoBehaviour Callbacks

        /// <summary>
        /// Awake this instance and checks if this view component is unique in the prefab
        /// </summary>
        protected virtual void Awake()
        {
            // Several AbstractView components on one object would each drive the same animator and
            // the same DisableMode.
            if (gameObject.GetComponents<AbstractView>().Length > 1)
            {
                Debug.LogError("[AbstractView] There's more than one 'AbstractView' in this gameObject! (" +
                               gameObject.name + ")", gameObject);
            }
            _savedZ = transform.localPosition.z;
        }

        /// <summary>
        /// Start this Instance.
        /// </summary>
        protected virtual void Start()
        {
            // Only a view that no state has shown or hidden yet and uses MoveToLimbo is pushed away
            // at start (a hide has pushed it already); the other modes rely on their own default state.
            if (_lastViewState != EViewState.None || _configuration.Value.DisableMode != ViewConfiguration.EDisableMode.MoveToLimbo)
            {
                return;
            }

            // The Z is saved first so that showing can later put the view back exactly where it
            // was placed.
            _savedZ = transform.localPosition.z;
            // Moves the view far behind the camera, so it stays active but cannot be seen or
            // clicked.
            transform.localPosition += 9999999.0f*Vector3.back;
        }

        /// <summary>
        /// Called when this instance is destroyed and removes all events attached to
        /// this game object. 
        /// </summary>
        protected virtual void OnDestroy()
        {
            // HasValue is checked first so that destroying a view never creates an animator only
            // to unsubscribe from it.
            if (_viewAnimator.HasValue && _viewAnimator.Value != null)
            {
                _viewAnimator.Value.IntroAnimationStarting -= EnableView;
                _viewAnimator.Value.OutroAnimationFinished -= DisableView;
            }
        }

        #endregion


        #region ViewAnimatorComponent Functions

        /// <summary>
        /// Method to initialize an instance of the <see cref="ViewAnimatorComponent"/>, always called from a <see cref="LazyObject"/>
        /// </summary>
        /// <returns>An instantiated object of <see cref="ViewAnimatorComponent"/></returns>
        private ViewAnimatorComponent InitializeViewAnimatorComponent()
        {
            // Reuses an existing animator component or adds one, so a view always has an animator
            // once it is accessed.
            var viewAnim = GetComponent<ViewAnimatorComponent>() ?? gameObject.AddComponent<ViewAnimatorComponent>();
            // Activation happens when the intro starts and deactivation when the outro ends, so
            // both animations play on an active object.
            viewAnim.IntroAnimationStarting += EnableView;
            viewAnim.OutroAnimationFinished += DisableView;
            return viewAnim;
        }

        #endregion


        #region Unity Hierarchy Functions

        /// <summary>
        /// Toggle this game object active on the scene
        /// </summary>
        /// <param name="setActive">The set active.</param>
        private void ToggleViewActive(bool setActive)
        {
            switch (_configuration.Value.DisableMode)
            {
                case ViewConfiguration.EDisableMode.DisableObject:
                    gameObject.SetActive(setActive);
                    break;

                // Only the first Canvas found in children is toggled; with no Canvas, nothing is
                // hidden, yet listeners are still notified.
                case ViewConfiguration.EDisableMode.DisableCanvas:
                    var canvas = GetComponentInChildren<Canvas>();
                    if (canvas != null)
                    {
                        canvas.enabled = setActive;
                    }
                    break;

                case ViewConfiguration.EDisableMode.MoveToLimbo:
                    // Even more, it moves it away in the Z axis to prevent using the View.
                    if (setActive)
                    {
                        // Only Z is restored, so any X or Y change made while in limbo is kept.
                        transform.localPosition = new Vector3(
                            transform.localPosition.x,
                            transform.localPosition.y,
                            _savedZ);
                    }
                    else
                    {
                        // Each hide subtracts the offset again, while showing only restores the
                        // saved Z.
                        transform.localPosition += 9999999*Vector3.back;
                    }
                    break;
            }

            // Raised in every mode, after the change has been applied, so controllers see the
            // final active state.
            InvokeVisibilityChange(new VisibilityChangedEventArgs(setActive));
        }

        #endregion


        #region View Logic

        /// <summary>
        /// Determines whether the state change fulfills the requirements to display the view.
        /// </summary>
        /// <param name="showStates">A list with the states in which a view will be displayed.</param>
        /// <param name="previousState">The state that we are transitioning out of, being replaced by the new state.</param>
        /// <param name="currentState">The new state that we are transitioning into.</param>
        /// <param name="isVisible">Determines on the view is being displayed.</param>
        /// <returns><c>true</c> if the new state is one of the states in which the view is to
        /// be displayed, and it is not currently, otherwise <c>false</c>.</returns>
        private static bool ShouldShow(System.Collections.Generic.ICollection<string> showStates,
            string previousState, string currentState, bool isVisible)
        {
            // An empty show list means the view shows on every state change. Example: list {A},
            // moving from B to A while hidden gives true; moving from A to A gives false.
            return (showStates.Count <= 0
                    || (!showStates.Contains(previousState) && showStates.Contains(currentState) && !isVisible));
        }

        /// <summary>
        /// Determines whether the state change fulfills the requirements to hide the view.
        /// </summary>
        /// <param name="showStates">A list with the states in which a view will be displayed.</param>
        /// <param name="currentState">The state that we are transitioning out of, being replaced by the new state.</param>
        /// <param name="nextState">The new state that we are transitioning into.</param>
        /// <param name="isVisible">Determines on the view is being displayed.</param>
        /// <returns><c>true</c> if the current state is one of the states in which the view is being displayed,
        /// and the new state is not, otherwise <c>false</c>.</returns>
        private static bool ShouldHide(System.Collections.Generic.ICollection<string> showStates, string currentState, string nextState,
            bool isVisible)
        {
            // An empty show list never hides. Example: list {A, B}, A to C while visible hides; A
            // to B does not.
            return (showStates.Count > 0 && showStates.Contains(currentState) && !showStates.Contains(nextState)
                    && isVisible);
        }

        /// <summary>
        /// Determines whether the state change fulfills the requirements to transition the view.
        /// </summary>
        /// <param name="showStates">A list with the states in which a view will be displayed.</param>
        /// <param name="currentState">The state that we are transitioning out of, being replaced by the new state.</param>
        /// <param name="nextState">The new state that we are transitioning into.</param>
        /// <param name="isVisible">Determines on the view is being displayed.</param>
        /// <returns><c>true</c> if both states are one of the states in which the view is being displayed,
        /// otherwise <c>false</c>.</returns>
        private static bool ShouldTransition(System.Collections.Generic.ICollection<string> showStates,
            string currentState, string nextState, bool isVisible)
        {
            // An empty list always transitions; otherwise both states must be in the list and the
            // view visible. Example: list {A, B}, A to B while visible gives true.
            return (showStates.Count <= 0
                    || (showStates.Contains(currentState) && showStates.Contains(nextState) && isVisible));
        }

        /// <summary>
        /// Tries to show this view in the new state
        /// </summary>
        /// <param name="previousState">Previous state that will not show this view.</param>
        /// <param name="currentState">New current state</param>
        /// <param name="uiContext">Context of this UI state, can be null</param>
        internal void TryToShow(string previousState, string currentState, object uiContext)
        {
            // The context is replaced only when the view actually shows; otherwise the old one
            // stays.
            if (ShouldShow(_configuration.Value.ShowOnStateList, previousState, currentState, IsVisible))
            {
                Context = uiContext;
                Show(previousState, currentState);
            }
        }

        /// <summary>
        /// Tries to the hide.
        /// </summary>
        /// <param name="currentState">The current state.</param>
        /// <param name="nextState">The state being transitioned into.</param>
        /// <param name="uiContext">Context of this UI state, can be null</param>
        internal void TryToHide(string currentState, string nextState, object uiContext)
        {
            // Same as the 'TryToShow'
            if (ShouldHide(_configuration.Value.ShowOnStateList, currentState, nextState, IsVisible))
            {
                // Hide takes priority; a view that hides never gets a transition on the same
                // change.
                Hide(currentState, nextState);
            }
            else if (ShouldTransition(_configuration.Value.ShowOnStateList, currentState, nextState, IsVisible))
            {
                // A null context keeps the context the view was shown with.
                if (uiContext != null)
                {
                    Context = uiContext;
                }
                // Listeners are told before the internal animation starts.
                OnTransitionStarting();
                Transition(currentState, nextState);
            }
        }

        #endregion


        #region MVP Mechanics

        #region Inherited Visibility Control

        /// <summary>
        /// Applies the view state.
        /// </summary>
        /// <param name="currentStateList">The current state list.</param>
        internal void ApplyViewState(System.Collections.Generic.IList<string> currentStateList)
        {
            // The view is shown if any of its show states is among the current states. An empty
            // show list therefore always hides here, unlike ShouldShow.
            var forceShow = false;
            var enabledStates = _configuration.Value.ShowOnStateList;
            for (var i = 0; i < enabledStates.Count; i++)
            {
                if (currentStateList.Contains(enabledStates[i]))
                {
                    forceShow = true;
                    break;
                }
            }

            if (forceShow)
            {
                if (_lastViewState != EViewState.Shown)
                {
                    // Null states are passed because no state change caused this; the animator
                    // receives null for both.
                    Show(null, null);
                }
            }
            else if (_lastViewState != EViewState.Hidden)
            {
                Hide(null, null);
            }
        }

        #endregion


        #region Hide/Show Actions

        /// <summary>
        /// Show this 'view'
        /// </summary>
        /// <param name="previousState">previous state</param>
        /// <param name="currentState">state that triggered this event</param>
        private void Show(string previousState, string currentState)
        {
            // The state is set before the animation, so IsVisible is already true while the intro
            // plays.
            _lastViewState = EViewState.Shown;
            _viewAnimator.Value.PlayIntroAnimation(previousState, currentState, _useUnscaledTime);
        }

        /// <summary>
        /// Callbacks of the 'intro' animation
        /// </summary>
        private void EnableView(object sender, EventArgs e)
        {
            ToggleViewActive(true);
        }

        /// <summary>
        /// Hide this 'view'
        /// </summary>
        /// <param name="currentState">The state that we are transitioning out of, being replaced by the new state.</param>
        /// <param name="nextState">The new state that we are transitioning into.</param>
        private void Hide(string currentState, string nextState)
        {
            // Set before the outro starts, so a second hide request within the same change is
            // ignored by ShouldHide.
            _lastViewState = EViewState.Hidden;
            _viewAnimator.Value.PlayOutroAnimation(currentState, nextState, _useUnscaledTime);
        }

        /// <summary>
        /// Callbacks of the 'outro' animation
        /// </summary>
        private void DisableView(object sender, EventArgs e)
        {
            ToggleViewActive(false);
        }

        /// <summary>
        /// Transitions the specified current state.
        /// </summary>
        /// <param name="currentState">The current state.</param>
        /// <param name="nextState">The new state that we are transitioning into.</param>
        private void Transition(string currentState, string nextState)
        {
            _viewAnimator.Value.PlayInternalAnimation(currentState, nextState);
        }

        #endregion


        #region VisibilityChange Callbacks

        /// <summary>
        /// Called when the visibility of this <see cref="AbstractView"/> changes
        /// </summary>
        /// <param name="e">Visibility state</param>
        protected virtual void InvokeVisibilityChange(VisibilityChangedEventArgs e)
        {
            // Copying the event to a local first keeps a handler removed on another thread from
            // causing a null call.
            var handler = VisibilityChange;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when this <see cref="AbstractView"/> starts a visual transition
        /// </summary>
        private void OnTransitionStarting()
        {
            var handler = TransitionStarting;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #endregion
    }
}
