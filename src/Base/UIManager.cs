/*
 * Runs a persistent singleton that holds one active UI state per layer and one shared controller
 * per controller type. States are first registered to a layer. ChangeState then validates a
 * request and finds its layer. It either applies the state, raising before and after events around
 * the update, or queues it while that layer is on cooldown. Update counts cooldowns down in
 * unscaled time and replays queued states with force. Scene loads and unloads prune vanished views
 * and drop controllers left with none.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Branevia.UI.StateValidation;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.UI.Base
{
	public class UIManager : MonoBehaviour
	{
		/// <summary>
		/// Awake pads _currentStates with this many nulls, so layer indices run from 0 to 31 and a
		/// registered layer outside that range throws when indexed.
		/// </summary>
		public const int MaxLayerCount = 32;

		/// <summary>
		/// RESERVED LAYER INDEX. DO NOT USE. (Dev)
		/// </summary>
		public const int DebugLayerIndex = 31;
		
		/// <summary>
		/// The before event fires while the maps still hold the old state, and the after event
		/// fires once they hold the new one.
		/// </summary>
		public event Action<string, string, int, object> OnBeforeViewStateChange;
		public event Action<string, string, int, object> OnAfterViewStateChange;

		public Dictionary<string, int> PossibleStateMap { get; private set; }

		/// <summary>
		/// Builds a new list of (state, context) pairs, one per layer with an entry, in dictionary
		/// order rather than layer order.
		/// </summary>
		public List<KeyValuePair<string, object>> CurrentStateContextMap => new List<KeyValuePair<string, object>>(_currentStateContextMap.Values);

		/// <summary>
		/// Returns a new list in layer order that includes layers set to "NONE", since only null
		/// slots are dropped.
		/// </summary>
		public List<string> CurrentStates => _currentStates.FindAll(x => x != null);

        private ReadOnlyCollection<string> _readOnlyCurrentStates;
		/// <summary>
		/// Wraps the live 32-slot list, so it reflects later changes and keeps null slots, which
		/// lets callers read a state by layer index.
		/// </summary>
		public ReadOnlyCollection<string> OrderedStates => _readOnlyCurrentStates ?? (_readOnlyCurrentStates = new ReadOnlyCollection<string>(_currentStates));
		/// <summary>
		/// Appends to the caller's list without clearing it first, and also skips empty strings,
		/// which CurrentStates keeps.
		/// </summary>
		public void GetCurrentStatesNonAlloc(IList<string> list)
		{
			for (int i = 0; i < _currentStates.Count; i++) {
				if (!string.IsNullOrEmpty(_currentStates[i])) {
					list.Add(_currentStates[i]);
				}
			}
		}

		/// <summary>
		/// A layer has no entry until it is first changed, and DisableLayer removes the entry
		/// again.
		/// </summary>
		private readonly Dictionary<int, KeyValuePair<string, object>> _currentStateContextMap = new Dictionary<int, KeyValuePair<string, object>>();
		private readonly List<string> _currentStates = new List<string>(MaxLayerCount);
		private readonly Dictionary<int, float> _currentLayerCooldown = new Dictionary<int, float>();
		/// <summary>
		/// Holds only the latest request per layer made during a cooldown, because a later request
		/// overwrites an earlier one.
		/// </summary>
		private readonly Dictionary<int, string> _currentStateQueue = new Dictionary<int, string>();

		/// <summary>
		/// Reused scratch lists let Update change _currentLayerCooldown without enumerating it
		/// while it changes, and without allocating every frame.
		/// </summary>
		private readonly List<int> _allLayers = new List<int>();
		private readonly List<int> _layersWithCooldownFinished = new List<int>();
		private readonly Dictionary<Type, BaseController> _controllers = new Dictionary<Type, BaseController>();

		private float _stateChangeCooldown;
		private bool _blockStateChangeDuringTransitions = false;

		private IUIStateValidator _uiStateValidator;
		private DefaultUIStateValidator _defaultUIStateValidator;

		private static UIManager _instance;
		/// <summary>
		/// Once set, the getter never builds a second object, even after the first is destroyed.
		/// </summary>
		private static bool _created = false;

		public readonly string DebugState = "DEBUG_STATE_TEMP";

		/// <summary>
		/// Zero or a negative value starts no cooldown on later changes.
		/// </summary>
		public void SetStateChangeCooldown(float pCooldown)
		{
			_stateChangeCooldown = pCooldown;
		}

		public void SetBlockStateChangeDuringTransitions(bool doBlock)
		{
			_blockStateChangeDuringTransitions = doBlock;
		}
		
		public static UIManager Instance {
			get
            {
				// The getter lazily creates a GameObject carrying the component, and Awake runs
				// during AddComponent.
				if (_instance == null && !_created) {
					var instance = new GameObject("UIManager");
					_instance = instance.AddComponent<UIManager>();
					_created = true;
				}
				
				return _instance;
			}
		}

		/// <summary>
		/// The controller is created on first bind through its parameterless constructor, and every
		/// later view of that type registers with the same instance.
		/// </summary>
		public TC Bind<TC>(BaseView<TC> pView) where TC : BaseController
		{
			Type type = typeof(TC);

			if (!_controllers.ContainsKey(type)) {
				_controllers[type] = Activator.CreateInstance<TC>();
			}
			
			_controllers[type].RegisterView(pView);
			return _controllers[type] as TC;
		}

		/// <summary>
		/// Returns null if the type was never bound or was dropped after a scene change left it
		/// without views.
		/// </summary>
		public TC FindController<TC>() where TC : BaseController
		{
			Type type = typeof(TC);

			if (_controllers.ContainsKey(type)) {
				return _controllers[type] as TC;
			}

			return null;
		}

		private void CheckAllRegisteredViews()
		{
			foreach (Type type in _controllers.Keys) {
				_controllers[type].RemoveMissingViews();
			}
		}

		/// <summary>
		/// Registering a name again in the same layer is ignored. Registering it in a different
		/// layer logs a warning and keeps the first layer.
		/// </summary>
		public void RegisterState(int pStateLayer, string pStateName)
		{
			if (PossibleStateMap.ContainsKey(pStateName)) {
				if (PossibleStateMap[pStateName] != pStateLayer) {
					Debug.LogWarningFormat("Cant register {0} in layer {1}, it was already registered in layer {2}", pStateName, pStateLayer, PossibleStateMap[pStateName]);
				}

			} else {
				PossibleStateMap[pStateName] = pStateLayer;
			}
		}
        public void ChangeState(string viewState)
        {
            ChangeState(viewState, false, null);
        }
        public void ChangeState(string viewState, bool force)
        {
            ChangeState(viewState, force, null);
        }
        public void ChangeState(string viewState, object uiContext)
        {
            ChangeState(viewState, false, uiContext);
        }

		public void ChangeState(string viewState, bool force, object uiContext)
		{
			// The validator may replace viewState by reference, so every later step uses the
			// returned name.
			if (!_uiStateValidator.ValidateState(_currentStates, ref viewState)) {
				Debug.LogWarning("STATE NOT VALID: " + viewState);
				return;
			}

			// When blocking is on, a request made while any controller reports its view hiding is
			// dropped, not queued.
			if (_blockStateChangeDuringTransitions) {
				foreach (BaseController controller in _controllers.Values) {
					if (controller.IsViewHiding) {
						return;
					}
				}
			}			

			if (PossibleStateMap.ContainsKey(viewState)) {
				int layer = PossibleStateMap[viewState];

				// The first use of a layer seeds it with "NONE", so the comparison below and the
				// previous state passed to the events always have a value.
				if (!_currentStateContextMap.ContainsKey(layer)) {					
					_currentStateContextMap[layer] = new KeyValuePair<string, object>("NONE", null);
					_currentStates[layer] = "NONE";
				}

				bool differentStates = !_currentStateContextMap[layer].Key.Equals(viewState);

				// The state is applied when either the name or the context differs. For example,
				// the same state with context A and then B is applied again, while the same state
				// twice with null is skipped.
				if (differentStates || ((_currentStateContextMap[layer].Value != null && !_currentStateContextMap[layer].Value.Equals(uiContext)) || (_currentStateContextMap[layer].Value == null && uiContext != null))) {
					// Without force, a layer on cooldown stores the request and returns before any
					// views are checked.
					if (!force && _currentLayerCooldown.ContainsKey(layer)) {
						_currentStateQueue[layer] = viewState;
						return;
					}
					
					// The previous state is captured before overwriting, so both events report the
					// old state.
					var previousState = _currentStateContextMap[layer];
					NotifyViewStateWillChange(previousState.Key, viewState, layer, uiContext);
					
					_currentStateContextMap[layer] = new KeyValuePair<string, object>(viewState, uiContext);
					_currentStates[layer] = viewState;
					
					NotifyViewStateChanged(previousState.Key, viewState, layer, uiContext);

					if (_stateChangeCooldown > 0) {
						_currentLayerCooldown[layer] = _stateChangeCooldown;
					}
				}

				// Runs even when nothing changed, so views whose objects are gone are pruned on
				// every request.
				CheckAllRegisteredViews();
			} else {
				Debug.LogWarning("STATE NOT FOUND: " + viewState);
			}
		}

		private void NotifyViewStateChanged(string pPreviousState, string pViewState, int pLayer, object pUiContext)
		{
			if (OnAfterViewStateChange == null) return;
			OnAfterViewStateChange(pPreviousState, pViewState, pLayer, pUiContext);
		}

		private void NotifyViewStateWillChange(string pPreviousState, string pViewState, int pLayer, object pUiContext)
		{
			if (OnBeforeViewStateChange == null) return;
			OnBeforeViewStateChange(pPreviousState, pViewState, pLayer, pUiContext);
		}

		/// <summary>
		/// Ignores layers that are out of range or already null. Otherwise the layer returns to
		/// null rather than "NONE", so the next ChangeState there reseeds it.
		/// </summary>
		public void DisableLayer(int pLayer)
		{
			if (pLayer < 0 || pLayer >= _currentStates.Count || _currentStates[pLayer] == null) {
				return;
			}
			
			var previousState = _currentStateContextMap[pLayer];
			NotifyViewStateWillChange(previousState.Key, "NONE", pLayer, null);
			
			_currentStateContextMap.Remove(pLayer);
			_currentStates[pLayer] = null;

			NotifyViewStateChanged(previousState.Key, "NONE", pLayer, null);
		}

		public void SetUIStateValidator(IUIStateValidator uiStateValidator)
		{
			// A null validator is rejected, and the current one stays in use.
			if (uiStateValidator == null) {
				Debug.LogWarning("uiStateValidator can't be null.", this);
				return;
			}
			
			_uiStateValidator = uiStateValidator;
		}

		public void UseDefaultUIStateValidator()
		{
			_uiStateValidator = _defaultUIStateValidator;
		}

		private void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
		{
			CheckRegisteredViews();
		}

		private void SceneUnloaded(Scene scene)
		{
			CheckRegisteredViews();
		}

		private void CheckRegisteredViews()
		{
			// Types are collected first and removed after the loop, because removing from a
			// dictionary while enumerating its keys throws.
			List<Type> toRemove = new List<Type>();
			
			foreach (Type type in _controllers.Keys) {
				var controller = _controllers[type];
				controller.RemoveMissingViews();

				if (!controller.HasRegisteredView) {
					toRemove.Add(type);
					// A controller disabled and removed here is replaced with a fresh instance on
					// the next Bind.
					controller.DisableController();
				}
			}
			
			//Remove all controllers with invalid views
			foreach (Type type in toRemove) {
				_controllers.Remove(type);
			}
		}

		private void Awake()
		{
			PossibleStateMap = new Dictionary<string,int>();

			_defaultUIStateValidator = new DefaultUIStateValidator();

			// Padding with nulls lets ChangeState and DisableLayer index the list by layer
			// directly.
			while (_currentStates.Count < MaxLayerCount) {
				_currentStates.Add(null);
			}

			UseDefaultUIStateValidator();

			// DontDestroyOnLoad keeps states, controllers and cooldowns across scene loads.
			DontDestroyOnLoad(gameObject);
			
			SceneManager.sceneLoaded += SceneLoaded;
			SceneManager.sceneUnloaded += SceneUnloaded;
		}

		private void OnDestroy()
		{
			SceneManager.sceneLoaded -= SceneLoaded;
			SceneManager.sceneUnloaded -= SceneUnloaded;
		}

		private void Update()
		{
			//Check cooldowns
			if (_currentLayerCooldown.Count > 0) {
				_allLayers.Clear();
				_allLayers.AddRange(_currentLayerCooldown.Keys);

				_layersWithCooldownFinished.Clear();

				for (int i = 0; i < _allLayers.Count; i++) {
					var layer = _allLayers[i];
					var cooldown = _currentLayerCooldown[layer];

					// For example, a 0.5 s cooldown with 0.2 s frames leaves 0.3, then 0.1, then
					// -0.1, so the layer frees on the third frame. A value of exactly zero waits
					// one more frame.
					cooldown -= Time.unscaledDeltaTime;
					
					if (cooldown < 0) {
						_layersWithCooldownFinished.Add(layer);
					} else {
						_currentLayerCooldown[layer] = cooldown;
					}
				}

				//Remove all layers with cooldown finished
				for (int i = 0; i < _layersWithCooldownFinished.Count; i++) {
					var layerFinished = _layersWithCooldownFinished[i];
					_currentLayerCooldown.Remove(layerFinished);

					if (_currentStateQueue.ContainsKey(layerFinished)) {
						var queuedState = _currentStateQueue[layerFinished];
						_currentStateQueue.Remove(layerFinished);

						// The replay passes through validation again and, if applied, starts a
						// fresh cooldown on that layer.
						ChangeState(queuedState, true);
					}
				}
			}
		}

		//////////////////////////////////
		/// DEVELOPMENT
		//////////////////////////////////
		internal static bool UseMockData = true;

		/// <summary>
		/// Makes the debug registration happen once, on the first LateUpdate, after Awake has
		/// created PossibleStateMap.
		/// </summary>
		private bool _includedDebugStates = false;

		private void IncludeDebugStates()
		{
			if (_includedDebugStates)
				return;

			_includedDebugStates = true;

			RegisterState(DebugLayerIndex, DebugState);
		}
		//////////////////////////////////

		public void LateUpdate()
		{
			IncludeDebugStates();

			// Either bracket key toggles the debug state. It disables layer 31 if the state is
			// shown, or else requests it through ChangeState, which still applies validation and
			// cooldown.
			if (Input.GetKeyDown(KeyCode.LeftBracket) || Input.GetKeyDown(KeyCode.RightBracket)) {
				var hasDebugState = _currentStates.Contains(DebugState);

				if (hasDebugState) {
					DisableLayer(DebugLayerIndex);
				} else {
					ChangeState(DebugState);
				}
			}
		}
	}
}
