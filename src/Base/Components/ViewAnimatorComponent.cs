/*
 * Plays the view's Animator transitions by setting the triggers listed in the ViewConfiguration's
 * intro, outro and internal trigger lists whose from and to states match a requested pair. The
 * intro and outro entry points first cancel pending work, then either wait the configured delay in
 * a coroutine started through EventProxy or play at once. Triggers are only set while the object
 * is active in the hierarchy; otherwise the from/to pair is stored and replayed in OnEnable. An
 * outro sets _isHiding and polls the animator until the exit state is reached, then raises
 * OutroAnimationFinished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.DataStructures;
using Branevia.UI.Base.Config;
using Branevia.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.UI.Base.Components
{
	/// <summary>
	/// The Animator that the _animator lookup fetches has to sit on this same object.
	/// </summary>
	[RequireComponent (typeof (Animator))]
	public class ViewAnimatorComponent : MonoBehaviour
	{
		/// <summary>
		/// Raised in HandlePlayIntro after any delay and before triggers are set, even when the
		/// object is inactive and the intro is only stored.
		/// </summary>
		internal event EventHandler IntroAnimationStarting;
		/// <summary>
		/// Raised when the outro reaches the exit state, or early: a new intro interrupts it, the
		/// object is disabled while waiting, no outro trigger matches, or the object is inactive.
		/// </summary>
		internal event EventHandler OutroAnimationFinished;

		/// <summary>
		/// True from the start of PlayOutroAnimation, delay included, until the exit state is
		/// reached or the outro is aborted.
		/// </summary>
		internal bool IsPlayingHideAnimation
		{
			get { return _isHiding; }
		}

		private readonly LazyObject< ViewConfiguration > _configuration;
		private readonly LazyObject< Animator > _animator;

		/// <summary>
		/// True only while WaitForOutroAnimationEnd is pending, so OnDisable can raise the finish
		/// the coroutine would have raised.
		/// </summary>
		private bool _mustNotifyOutroFinished;
		private bool _isHiding;
		private Coroutine _introCoroutine;
		private Coroutine _outroCoroutine;
		/// <summary>
		/// From/to pairs saved while inactive, replayed once and cleared in OnEnable.
		/// </summary>
		private PlayAnimationParameters _introParameters;
		private PlayAnimationParameters _transitionParameters;

		private ViewAnimatorComponent ()
		{
			_configuration = new LazyObject< ViewConfiguration > (GetComponent< ViewConfiguration > );
			_animator = new LazyObject< Animator > (GetComponent< Animator > );
		}

		#region Configuration members

		private IList< StateTrigger > _transitionOutroTriggers
		{
			get { return _configuration.Value.TransitionOutroTriggers; }
		}

		private IList< StateTrigger > _transitionIntroTriggers
		{
			get { return _configuration.Value.TransitionIntroTriggers; }
		}

		private IList< StateTrigger > _transitionInternalTriggers
		{
			get { return _configuration.Value.TransitionInternalTriggers; }
		}

		private float _introDelay
		{
			get { return _configuration.Value.IntroDelay; }
		}

		private float _outroDelay
		{
			get { return _configuration.Value.OutroDelay; }
		}

		private string _exitState
		{
			get { return _configuration.Value.ExitState; }
		}

		#endregion

		#region MonoBehaviour

		[UsedImplicitly]
		private void OnEnable ()
		{
			if (_introParameters != null)
			{
				// The field is cleared before replaying, so a later enable does not play the same
				// intro again.
				PlayAnimationParameters introParameters = _introParameters;
				_introParameters = null;
				PlayTransition (_transitionIntroTriggers, introParameters.FromState, introParameters.ToState);
			}

			if (_transitionParameters != null)
			{
				PlayAnimationParameters transitionParameters = _transitionParameters;
				_transitionParameters = null;
				PlayTransition (_transitionInternalTriggers, transitionParameters.FromState, transitionParameters.ToState);
			}
		}

		[UsedImplicitly]
		private void OnDisable ()
		{
			if (_mustNotifyOutroFinished)
			{
				OnOutroAnimationFinished (EventArgs.Empty);
			}
			// After the finish is raised, the flags are reset and the wait coroutine is stopped.
			AbortOutro ();
		}

		#endregion

		#region Animation handling

		internal void PlayIntroAnimation (string fromState, string toState, bool useUnscaledTime)
		{
			// For example, showing a view halfway through its outro gives listeners the finish
			// first, then AbortOutro below resets the hide state.
			if (_isHiding)
			{
				// If we're getting shown while playing the hide animation, we call the callback then continue.
				OnOutroAnimationFinished (EventArgs.Empty);
			}

			AbortIntro ();
			AbortTransition ();
			AbortOutro ();

			// IntroDelay reads 0 when ViewConfiguration.IgnoreDelay is set; zero or negative
			// delays play immediately.
			if (_introDelay > 0.0f)
			{
				_introCoroutine = EventProxy.StartCoroutine (PlayIntroAfterDelayCR (fromState, toState, _introDelay, useUnscaledTime));
			}
			else
			{
				HandlePlayIntro (fromState, toState);
			}
		}

		private IEnumerator PlayIntroAfterDelayCR (string fromState, string toState, float delay, bool useUnscaledTime)
		{
			if (useUnscaledTime)
			{
				yield return new WaitForSecondsRealtime (delay);
			}
			else
			{
				yield return new WaitForSeconds (delay);
			}

			// Cleared first so a later AbortIntro does not try to stop a coroutine that has
			// already finished.
			_introCoroutine = null;
			HandlePlayIntro (fromState, toState);
		}

		private void HandlePlayIntro (string fromState, string toState)
		{
			OnIntroAnimationStarting (EventArgs.Empty);

			if ( gameObject.activeInHierarchy )
			{
				PlayTransition (_transitionIntroTriggers, fromState, toState);
			}
			else
			{
				_introParameters = new PlayAnimationParameters (fromState, toState);
			}
		}

		internal void PlayOutroAnimation (string fromState, string toState, bool useUnscaledTime)
		{
			AbortIntro ();
			AbortTransition ();
			AbortOutro ();

			// Set before any delay, so IsPlayingHideAnimation already reads true while the outro
			// is waiting.
			_isHiding = true;

			if (_outroDelay > 0.0f)
			{
				_outroCoroutine = EventProxy.StartCoroutine (PlayOutroAfterDelayCR (fromState, toState, _outroDelay, useUnscaledTime));
			}
			else
			{
				HandlePlayOutro (fromState, toState);
			}
		}

		private IEnumerator PlayOutroAfterDelayCR (string fromState, string toState, float delay, bool useUnscaledTime)
		{
			if (useUnscaledTime)
			{
				yield return new WaitForSecondsRealtime (delay);
			}
			else
			{
				yield return new WaitForSeconds (delay);
			}

			_outroCoroutine = null;
			HandlePlayOutro (fromState, toState);
		}

		private void HandlePlayOutro (string fromState, string toState)
		{
			if ( gameObject.activeInHierarchy )
			{
				_mustNotifyOutroFinished = true;
				// Started before the triggers are set; if none match, the AbortOutro below stops
				// it again.
				_outroCoroutine = EventProxy.StartCoroutine (WaitForOutroAnimationEnd (_animator.Value));

				// With no matching trigger the exit state may never be reached, so the outro is
				// ended and the finish is raised at once.
				if (!PlayTransition (_transitionOutroTriggers, fromState, toState))
				{
					AbortOutro ();
					OnOutroAnimationFinished (EventArgs.Empty);
				}
			}
			else
			{
				AbortOutro ();
				OnOutroAnimationFinished (EventArgs.Empty);
			}
		}

		internal void PlayInternalAnimation (string fromState, string toState)
		{
			if ( gameObject.activeInHierarchy )
			{
				PlayTransition (_transitionInternalTriggers, fromState, toState);
			}
			else
			{
				_transitionParameters = new PlayAnimationParameters (fromState, toState);
			}
		}

		/// <summary>
		/// Returns true only if at least one trigger was set; the pooled list goes back to its pool
		/// when the using block ends.
		/// </summary>
		private bool PlayTransition (IList< StateTrigger > transitionTriggers, string fromState, string toState)
		{
			using (PooledList< string > triggerList = PooledList< string >.Get ())
			{
				GetTriggerListForTransitionNonAlloc (transitionTriggers, fromState, toState, triggerList);

				if (triggerList.Count > 0)
				{
					SetAnimatorTriggers (triggerList);
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// An empty list, or one containing NONE, matches any state. E.g. from "A, B" with an empty
		/// to-list matches a request from A to anything. Each trigger is added once, and result is
		/// not cleared first.
		/// </summary>
		private void GetTriggerListForTransitionNonAlloc< T > (IList< T > transitionList, string fromState, string toState, IList< string > result) where T : StateTrigger
		{
			for (int i = 0; i < transitionList.Count; ++i)
			{
				T transition = transitionList[i];
				bool valid = transition.FromStateList.Count <= 0 || transition.FromStateList.Contains (StateEntry.EmptyStateName) || transition.FromStateList.Contains (fromState);
				valid &= transition.ToStateList.Count <= 0 || transition.ToStateList.Contains (StateEntry.EmptyStateName) || transition.ToStateList.Contains (toState);
				if (valid)
				{
					if (!result.Contains (transition.Trigger))
					{
						result.Add (transition.Trigger);
					}
				}
			}
		}

		private void SetAnimatorTriggers (IList< string > triggerList)
		{
			for (int i = 0; i < triggerList.Count; ++i)
			{
				// Triggers are set in the order they were collected.
				_animator.Value.SetTrigger (triggerList[i]);
			}
		}

#pragma warning disable 168
		/// <summary>
		/// Checks layer 0 once per frame; if the exit state is never reached, it keeps waiting
		/// until AbortOutro stops it.
		/// </summary>
		private IEnumerator WaitForOutroAnimationEnd (Animator pAnimator)
		{
			while (!pAnimator.GetCurrentAnimatorStateInfo (0).IsName (_exitState))
			{
				yield return null;
			}
			_isHiding = false;

			_mustNotifyOutroFinished = false;
			OnOutroAnimationFinished (EventArgs.Empty);
		}
#pragma warning restore 168
		#endregion

		/// <summary>
		/// Drops any stored intro; the coroutine is stopped only while EventProxy still has an
		/// instance.
		/// </summary>
		private void AbortIntro ()
		{
			_introParameters = null;
			if (_introCoroutine != null && EventProxy.InstanceExists)
			{
				EventProxy.StopCoroutine (_introCoroutine);
			}
		}

		/// <summary>
		/// Resets the hide flags without raising OutroAnimationFinished; callers raise it
		/// themselves where needed.
		/// </summary>
		private void AbortOutro ()
		{
			_mustNotifyOutroFinished = false;
			_isHiding = false;
			if (_outroCoroutine != null && EventProxy.InstanceExists)
			{
				EventProxy.StopCoroutine (_outroCoroutine);
			}
		}

		private void AbortTransition ()
		{
			_transitionParameters = null;
		}

		private class PlayAnimationParameters
		{
			public readonly string FromState;
			public readonly string ToState;

			public PlayAnimationParameters (string fromState, string toState)
			{
				FromState = fromState;
				ToState = toState;
			}
		}

		protected virtual void OnIntroAnimationStarting (EventArgs e)
		{
			// The handler is copied first, so an unsubscribe between the null check and the call
			// cannot cause a null invocation.
			EventHandler handler = IntroAnimationStarting;
			if (handler != null)
			{
				handler (this, e);
			}
		}

		protected virtual void OnOutroAnimationFinished (EventArgs e)
		{
			EventHandler handler = OutroAnimationFinished;
			if (handler != null)
			{
				handler (this, e);
			}
		}
	}
}
