using Branevia.DataStructures;
using System;
using System.Collections.Generic;
using UnityEngine;
using Branevia.UI.Debugger.State;
using Branevia.Pattern.Singleton;
using Branevia.Util;

namespace Branevia.UI.Base.Config
{
	/// <summary>
	/// Registers the configured states, binds every view and applies the default states at startup.
	/// </summary>
	public class UIConfiguration : MonoBehaviour
	{
		/*
		 * Serializable properties
		 */
		[SerializeField]
		private List<DefaultStateEntry> _defaultState;

		[SerializeField]
		private List<StateEntry> _stateMap;

		[SerializeField]
		private bool _forceActiveViews;

		[SerializeField]
		private float _stateChangeCooldown;

		[SerializeField]
		private bool _blockStateChangeDuringTransitions;

		/*
		 * Internal/Private properties
		 */
		private bool _initialStateSet;

		private readonly HashSet<AbstractView> _hiddenViewSet = new HashSet<AbstractView>();

		private int _abstractViewCount;

		#region Public accessors
		/// <summary>
		/// Gets or sets the default state.
		/// </summary>
		/// <value>The default state.</value>
		public List<DefaultStateEntry> DefaultState
		{
			get { return _defaultState; }
			set { _defaultState = value; }
		}

		/// <summary>
		/// Gets or sets the state map.
		/// </summary>
		/// <value>The state map.</value>
		public List<StateEntry> StateMap
		{
			get { return _stateMap; }
			set { _stateMap = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether views are forced active on start.
		/// </summary>
		/// <value><c>true</c> if forced; otherwise, <c>false</c>.</value>
		public bool ForceActiveViews
		{
			get { return _forceActiveViews; }
			set { _forceActiveViews = value; }
		}

		/// <summary>
		/// Gets or sets the state change cooldown.
		/// </summary>
		/// <value>The state change cooldown.</value>
		public float StateChangeCooldown
		{
			get { return _stateChangeCooldown; }
			set { _stateChangeCooldown = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to block State Changes during Transitions.
		/// </summary>
		/// <value><c>true</c> if allow; otherwise, <c>false</c>.</value>
		public bool BlockStateChangeDuringTransitions
		{
			get { return _blockStateChangeDuringTransitions; }
			set { _blockStateChangeDuringTransitions = value; }
		}
		#endregion

		#region Unity
		/// <summary>
		/// Starts this instance.
		/// </summary>
		public void Start ()
		{
			using (PooledList< AbstractView > views = PooledList< AbstractView >.Get ())
			{
				// Inactive children are included so that views hidden in the hierarchy still get
				// bound.
				GetComponentsInChildren< AbstractView > (true, views);

				//This is the old way to retrieve views, please do not use non-array functions on GetComponent and FindObjectsOfTypes
				if (views.Count == 0)
				{
					GameObjectUtils.FindObjectsOfTypeIncludeDisabled (views);
				}

				_abstractViewCount = views.Count;
				// States must be registered before BindManager or ChangeState can refer to them.
				foreach (StateEntry stateEntry in _stateMap)
				{
					foreach (string state in stateEntry.StateList)
					{
						UIManager.Instance.RegisterState (stateEntry.Layer, state);
					}
				}

				for (int i = 0; i < views.Count; i++)
				{
					if (_forceActiveViews)
					{
						// With forced activation, the default state is delayed until every view
						// has reported itself hidden, so first-frame show/hide does not race the
						// defaults.
						if (!_initialStateSet && _stateMap.Count > 0)
						{
							views[i].VisibilityChange += OnVisibilityChanged;
						}
						views[i].gameObject.SetActive (true);
						views[i].BindManager ();
					}
					else
					{
						views[i].BindManager ();
					}
				}

				if (!_forceActiveViews)
				{
					SetDefaultState ();
				}
			}

			// A cooldown of zero leaves the manager's own cooldown setting untouched.
			if (!Mathf.Approximately (_stateChangeCooldown, 0.0f))
			{
				UIManager.Instance.SetStateChangeCooldown (_stateChangeCooldown);
			}

			UIManager.Instance.SetBlockStateChangeDuringTransitions (_blockStateChangeDuringTransitions);
		}
		#endregion

		#region Methods
		private void SetDefaultState ()
		{
			if (Singleton<UIDebugStateManager>.Instance.IsDebugEnabled (EUIDebugState.ConfigurationLoad))
			{
				Debug.LogWarningFormat ("Trying to set default states");
			}

			// Marked before the changes so views subscribed afterward do not delay the defaults
			// again.
			_initialStateSet = true;
			foreach (DefaultStateEntry defaultState in _defaultState)
			{
				if (defaultState.State != StateEntry.EmptyStateName)
				{
					UIManager.Instance.ChangeState (defaultState.State);
				}
			}
		}

		private void OnVisibilityChanged (object sender, VisibilityChangedEventArgs e)
		{
			AbstractView view = sender as AbstractView;
			if (view != null)
			{
				OnVisibilityChange (view, e.IsVisible);
			}
		}

		private void OnVisibilityChange (AbstractView pView, bool pVisible)
		{
			if (Singleton<UIDebugStateManager>.Instance.IsDebugEnabled (EUIDebugState.ConfigurationLoad))
			{
				Debug.LogWarningFormat ("View {0} set as {1}", pView.gameObject.name, pVisible);
				Debug.LogWarningFormat ("View count {0} hidden views {1}", _abstractViewCount, _hiddenViewSet.Count);
			}

			if (!pVisible)
			{
				// Each view unsubscribes after its first hide, so a view is counted only once.
				pView.VisibilityChange -= OnVisibilityChanged;
				AbstractView[] childViews = pView.GetComponentsInChildren<AbstractView> (true);
				foreach (AbstractView childView in childViews)
				{
					// Child views are counted as hidden together with their parent, because they
					// may never raise their own event.
					_hiddenViewSet.Add (childView);
				}
				_hiddenViewSet.Add (pView);

				// The defaults fire only when the set size equals the count taken in Start, so
				// views added later never trigger them.
				if (_abstractViewCount == _hiddenViewSet.Count)
				{
					SetDefaultState ();
				}
			}
		}

		/// <summary>
		/// Gets the possible layers.
		/// </summary>
		/// <returns></returns>
		public List<int> GetPossibleLayers ()
		{
			List<int> layers = new List<int> ();
			foreach (StateEntry stateEntry in StateMap)
				layers.Add (stateEntry.Layer);
			return layers;
		}

		/// <summary>
		/// Gets all possible states.
		/// </summary>
		/// <returns></returns>
		public List<string> GetAllPossibleStates ()
		{
			// "NONE" is placed first so pickers always offer the wildcard entry.
			List<string> result = new List<string> { StateEntry.EmptyStateName };
			result.AddRange (GetPossibleStates ());
			return result;
		}

		/// <summary>
		/// Gets the possible states.
		/// </summary>
		/// <returns></returns>
		public List<string> GetPossibleStates ()
		{
			List<string> possibleStates = new List<string> ();
			foreach (StateEntry stateEntry in StateMap)
			{
				possibleStates.AddRange (stateEntry.StateList);
			}
			return possibleStates;
		}

		/// <summary>
		/// Gets the possible states in layer.
		/// </summary>
		/// <param name="pLayer">The p layer.</param>
		/// <returns></returns>
		public List<string> GetPossibleStatesInLayer (int pLayer)
		{
			List<string> possibleStates = new List<string> ();
			foreach (StateEntry stateEntry in StateMap)
			{
				if (stateEntry.Layer == pLayer)
				{
					possibleStates.AddRange (stateEntry.StateList);
				}
			}
			return possibleStates;
		}

		/// <summary>
		/// Gets all possible states in layer.
		/// </summary>
		/// <param name="pLayer">The p layer.</param>
		/// <returns></returns>
		public List<string> GetAllPossibleStatesInLayer (int pLayer)
		{
			List<string> result = new List<string> { StateEntry.EmptyStateName };
			result.AddRange (GetPossibleStatesInLayer (pLayer));
			return result;
		}
		#endregion
	}
}
