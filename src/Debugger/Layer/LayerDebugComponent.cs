/*
 * Builds one layer row of the state debugger: a title, a toggle that disables the layer, and one
 * toggle per state the layer can show, each cloned from a hidden template. Config reuses clones
 * keyed by state name, so calling it again reconfigures the existing rows instead of adding more,
 * and ClearStates only hides them. Awake must have found all three serialized references before
 * Config is called.
 */
namespace Branevia.UI.Debugger.Layer
{
    using System.Collections.Generic;
    using Debugger.Layer.State;
    using UI.Debugger.Layer;
    using UnityEngine;
    using UnityEngine.UI;

    internal class LayerDebugComponent : MonoBehaviour
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private DisableLayerDebugComponent _disableLayerDebugComponent;
        [SerializeField] private ChangeStateDebugComponent _changeStateDebugComponent;

        /// <summary>
        /// Cache of cloned state rows keyed by state name; entries are never removed, only hidden
        /// by ClearStates and shown again by Config.
        /// </summary>
        private readonly Dictionary<string, ChangeStateDebugComponent> _changeStateComponentMap =
            new Dictionary<string, ChangeStateDebugComponent>();

        /// <summary>
        /// If any reference is missing, the error is logged and this component is destroyed before
        /// anything is activated.
        /// </summary>
        private void Awake()
        {
            if (_changeStateDebugComponent == null)
            {
                Debug.LogError("State template not serialized");
                Destroy(this);
                return;
            }

            if (_titleText == null)
            {
                Debug.LogError("Title not serialized");
                Destroy(this);
                return;
            }

            if (_disableLayerDebugComponent == null)
            {
                Debug.LogError("Disable template not serialized");
                Destroy(this);
                return;
            }

            _titleText.gameObject.SetActive(true);
            _disableLayerDebugComponent.gameObject.SetActive(true);

            // The template itself stays hidden and serves only as the source for clones.
            _changeStateDebugComponent.gameObject.SetActive(false);
        }

        /// <summary>
        /// enabledIndex is the position in stateList of the current state, or -1 if none is
        /// current. With stateList {"Menu","Shop"} and enabledIndex 1, only the Shop toggle is
        /// marked on; with -1 the disable toggle is marked on instead.
        /// </summary>
        public void Config(int layer, string title, List<string> stateList, int enabledIndex)
        {
            _titleText.text = title;
            _disableLayerDebugComponent.Config(layer, "Layer " + layer, enabledIndex < 0);
            _disableLayerDebugComponent.gameObject.SetActive(true);

            for (var i = 0; i < stateList.Count; i++)
            {
                if (!_changeStateComponentMap.ContainsKey(stateList[i]))
                {
                    var instantiate = Instantiate(_changeStateDebugComponent);
                    // Passing false keeps the clone's local layout values, so it sits beside the
                    // template under the same parent.
                    instantiate.gameObject.transform.SetParent(_changeStateDebugComponent.transform.parent, false);
                    _changeStateComponentMap[stateList[i]] = instantiate;
                }

                // Reactivation is needed because ClearStates may have hidden this row earlier.
                _changeStateComponentMap[stateList[i]].gameObject.SetActive(true);
                _changeStateComponentMap[stateList[i]].Config(stateList[i], stateList[i], i == enabledIndex);
            }
        }

        public void ClearStates()
        {
            foreach (var value in _changeStateComponentMap.Values)
            {
                value.gameObject.SetActive(false);
            }
        }
    }
}
