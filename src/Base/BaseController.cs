namespace Branevia.UI.Base
{
    #region using statements

    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Branevia.DataStructures;
    using UnityEngine;

    #endregion



    /// <summary>
    /// This is the base controller that must be inherited by all controllers created in the UI namespace.
    /// Controllers establish the logical connection between different UI Views and updates them based on
    /// triggered UI States. 
    /// </summary>
    /// <seealso cref="UIManager.ChangeState"/>
    /// <seealso cref="StateMap"/>
    /// <seealso cref="BaseView{TC}"/>
    public class BaseController
    {
        #region Variables

        /// <summary>
        /// Lists with all views currently in this controller.
        /// </summary>
        protected readonly List<AbstractView> _view;

        /// <summary>
        /// Returns if the lists with registered views have at least one registered view
        /// </summary>
        internal bool HasRegisteredView
        {
            // Counts destroyed views too until RemoveMissingViews runs.
            get { return _view.Count > 0; }
        }

        /// <summary>
        /// Returns if any <see cref="AbstractView"/> , controlled by <see cref="BaseController"/>, is visible
        /// </summary>
        internal bool IsViewVisible
        {
            get
            {
                for (int i = 0; i < _view.Count; i++)
                {
                    // Unity's overloaded == treats destroyed views as null, so they are skipped.
                    if (_view[i] != null && _view[i].IsVisible)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Return if any <see cref="AbstractView"/> , controlled by <see cref="BaseController"/>, is currently
        /// playing an hide animation.
        /// </summary>
        internal bool IsViewHiding
        {
            get
            {
                for (int i = 0; i < _view.Count; i++)
                {
                    if (_view[i] != null && _view[i].IsPlayingHideAnimation)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion



        #region Controller API

        /// <summary>
        /// Constructor 
        /// </summary>
        public BaseController()
        {
            // The list must exist before AddListeners, which walks it.
            _view = new List<AbstractView>();
            // Subscribes to UIManager.Instance, so a controller can only be built once the manager
            // exists.
            AddListeners();
        }

        /// <summary>
        /// Called when a view is hidden.
        /// </summary>
        /// <param name="pView">The hidden view.</param>
        public virtual void OnHide(AbstractView pView)
        {
        }

        /// <summary>
        /// Called when a view is shown.
        /// </summary>
        /// <param name="pView">The shown view.</param>
        public virtual void OnShow(AbstractView pView)
        {
        }

        /// <summary>
        /// Called when a view transition is triggered.
        /// </summary>
        /// <param name="view">The transitioning view.</param>
        public virtual void OnTransition(AbstractView view)
        {
            
        }

        /// <summary>
        /// Called when this controller is being disabled. Currently used in editor.
        /// </summary>
        public virtual void DisableController()
        {
            RemoveListeners();
        }

        #endregion



        #region View Management

        /// <summary>
        /// Removes the missing views found in the View Lists.
        /// </summary>
        internal void RemoveMissingViews()
        {
            // Indexes are collected first because removing items while looping forward would shift
            // later indexes.
            using (var indexesToBeRemoved = PooledList<int>.Get())
            {
                for (var i = 0; i < _view.Count; i++)
                {
                    if (_view[i] == null)
                    {
                        indexesToBeRemoved.Add(i);
                    }
                }

                // Removing from the highest index down keeps the remaining collected indexes
                // valid.
                for (var i = indexesToBeRemoved.Count - 1; i >= 0; i--)
                {
                    UnregisterViewAt(indexesToBeRemoved[i]);
                }
            }
        }

        /// <summary>
        /// Registers an View and the delegate. 
        /// </summary>
        /// <param name="pView">View to register.</param>
        [SuppressMessage("ReSharper", "VirtualMemberNeverOverriden.Global")]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        [SuppressMessage("ReSharper", "UnusedMethodReturnValue.Global")]
        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
        internal virtual void RegisterView(AbstractView pView)
        {
            // Duplicates are ignored so that handlers are never subscribed twice to the same view.
            if (_view.Contains(pView))
            {
                return;
            }

            _view.Add(pView);
            pView.VisibilityChange += OnVisibilityChanged;
            pView.TransitionStarting += OnTransitionStarting;

            // Inherit visibility from the current states.
            using (var stateList = PooledList<string>.Get())
            {
                // A view registered late takes on the visibility of the states already active.
                UIManager.Instance.GetCurrentStatesNonAlloc(stateList);
                pView.ApplyViewState(stateList);
            }
        }

        /// <summary>
        /// Unregisters an View and removes its delegates.
        /// </summary>
        /// <param name="pView">View to unregister.</param>
        [SuppressMessage("ReSharper", "VirtualMemberNeverOverriden.Global")]
        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        [SuppressMessage("ReSharper", "SuggestBaseTypeForParameter")]
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        internal virtual void UnregisterView(AbstractView pView)
        {
            if (!_view.Contains(pView))
            {
                return;
            }

            _view.Remove(pView);
            pView.VisibilityChange -= OnVisibilityChanged;
            pView.TransitionStarting -= OnTransitionStarting;
        }

        /// <summary>
        /// Unregisters an <see cref="AbstractView"/> at specified index and removes its delegates.
        /// </summary>
        /// <param name="pViewIndex">
        /// The index of the <see cref="AbstractView"/> in the list to be unregistered.
        /// </param>
        [SuppressMessage("ReSharper", "VirtualMemberNeverOverriden.Global")]
        internal virtual void UnregisterViewAt(int pViewIndex)
        {
            // Out-of-range indexes are ignored instead of throwing.
            if (pViewIndex < 0 || pViewIndex >= _view.Count)
            {
                return;
            }

            // Unsubscribing from a destroyed view only touches its managed event fields;
            // RemoveMissingViews relies on this.
            _view[pViewIndex].VisibilityChange -= OnVisibilityChanged;
            _view[pViewIndex].TransitionStarting -= OnTransitionStarting;
            _view.RemoveAt(pViewIndex);
        }

        /// <summary>
        /// Handles visibility changes events from every view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            var abstractView = sender as AbstractView;
            if (abstractView != null)
            {
                if (e.IsVisible)
                {
                    OnShow(abstractView);
                }
                else
                {
                    OnHide(abstractView);
                }
            }
        }

        /// <summary>
        /// Handles transition events from every view
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnTransitionStarting(object sender, EventArgs e)
        {
            var view = sender as AbstractView;
            if (view != null)
            {
                OnTransition(view);
            }
        }

        /// <summary>
        /// Gets the View of type T attached to this controller
        /// </summary>
        /// <typeparam name="T">Any View inheriting from UnityView</typeparam>
        /// <returns>View of type T attached to this controller</returns>
        [SuppressMessage("ReSharper", "ForCanBeConvertedToForeach")]
        [SuppressMessage("ReSharper", "ConvertIfStatementToNullCoalescingExpression")]
        protected T GetView<T>() where T : AbstractView
        {
            for (int i = 0, max = _view.Count; i < max; i++)
            {
                T view = _view[i] as T;
                if (view != null)
                {
                    return view;
                }
            }

            return null;
        }

        #endregion

        #region Events

        /// <summary>
        /// Before showing the new views, dispatch the 'pre-hide' event
        /// </summary>
        /// <param name="pCurrentState">The state that we are transitioning out of, being replaced by the new state.</param>
        /// <param name="pNextState">The new state that we are transitioning into.</param>
        /// <param name="pLayer">
        /// The layer exclusively occupied by the current state, to which the new state belongs.
        /// Any state changes in this layer will replace the current one.
        /// A value of -1 defines the layer as shared, meaning the state is not being exclusively dispatched, and
        /// multiple shared states can be dispatched simultaneously.
        /// </param>
        /// <param name="pUiContext">The UI context.</param>
        [SuppressMessage("ReSharper", "ForCanBeConvertedToForeach")]
        private void BeforeViewStateChange(string pCurrentState, string pNextState, int pLayer, object pUiContext)
        {
            // Destroyed views are dropped first, since calling TryToHide on them would touch
            // destroyed components.
            RemoveMissingViews();
            for (var i = 0; i < _view.Count; i++)
            {
                // Every view gets the hide pass before any gets the show pass in
                // AfterViewStateChange.
                _view[i].TryToHide(pCurrentState, pNextState, pUiContext);
            }
        }

        /// <summary>
        /// After dispatching the hide event for every 'view', dispatch the show event
        /// </summary>
        /// <param name="pPreviousState">Previous state that is being replaced by the new one.</param>
        /// <param name="pViewState">The new state that will determine the new visible components in the UI.</param>
        /// <param name="pLayer">The layer index of the state being dispatched.</param>
        /// <param name="pUiContext">Context of the current state</param>
        [SuppressMessage("ReSharper", "ForCanBeConvertedToForeach")]
        private void AfterViewStateChange(string pPreviousState, string pViewState, int pLayer, object pUiContext)
        {
            RemoveMissingViews();
            for (var i = 0; i < _view.Count; i++)
            {
                _view[i].TryToShow(pPreviousState, pViewState, pUiContext);
            }
        }

        #endregion



        #region MVP Mechanics

        /// <summary>
        /// Adds the listeners needed to do the controller operations.
        /// </summary>
        private void AddListeners()
        {
            UIManager.Instance.OnBeforeViewStateChange += BeforeViewStateChange;
            UIManager.Instance.OnAfterViewStateChange += AfterViewStateChange;

            // The list is always empty when called from the constructor, so this loop only matters
            // if it is called later.
            RemoveMissingViews();
            for (var i = 0; i < _view.Count; i++)
            {
                _view[i].VisibilityChange += OnVisibilityChanged;
                _view[i].TransitionStarting += OnTransitionStarting;
            }
        }

        /// <summary>
        /// Removes the listeners atached to this controller.
        /// </summary>
        private void RemoveListeners()
        {
            UIManager.Instance.OnBeforeViewStateChange -= BeforeViewStateChange;
            UIManager.Instance.OnAfterViewStateChange -= AfterViewStateChange;

            RemoveMissingViews();
            for (var i = 0; i < _view.Count; i++)
            {
                _view[i].VisibilityChange -= OnVisibilityChanged;
                _view[i].TransitionStarting -= OnTransitionStarting;
            }
        }

        #endregion
    }
}
