/*
 * Shows the state debugger panel as one LayerDebugComponent per layer number, each cloned from a
 * hidden template and cached. The controller calls CreateLayer for each layer when it repopulates
 * and ClearLayers when the view hides, which hides the rows but keeps them for reuse. ShowDebug
 * and HideDebug forward to the controller, which switches UIManager into the debug state or
 * disables its layer.
 */
namespace Branevia.UI.Debugger
{
    using System.Collections.Generic;
    using Base;
    using UI.Debugger.Layer;
    using UnityEngine;

    internal class StateDebuggerView : BaseView<StateDebuggerController>
    {
        [SerializeField] private LayerDebugComponent _layerDebugComponent;

        /// <summary>
        /// Cache of layer rows keyed by layer number; rows are never removed, only hidden.
        /// </summary>
        private readonly Dictionary<int, LayerDebugComponent> _layerTemplateMap =
            new Dictionary<int, LayerDebugComponent>();

        /// <summary>
        /// base.Awake runs first; a missing template logs an error and destroys this view
        /// component.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (_layerDebugComponent == null)
            {
                Debug.LogError("Layer Template not serialized");
                Destroy(this);
                return;
            }

            _layerDebugComponent.gameObject.SetActive(false);
        }

        public void ClearLayers()
        {
            foreach (var value in _layerTemplateMap.Values)
            {
                value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The first call for a layer number clones the template, and later calls reuse that clone
        /// and reconfigure it.
        /// </summary>
        public void CreateLayer(int layer, string layerTitle, List<string> stateList, int enabledIndex)
        {
            if (!_layerTemplateMap.ContainsKey(layer))
            {
                var instantiate = Instantiate(_layerDebugComponent);
                instantiate.transform.SetParent(_layerDebugComponent.transform.parent, false);

                _layerTemplateMap[layer] = instantiate;
            }

            _layerTemplateMap[layer].gameObject.SetActive(true);
            _layerTemplateMap[layer].Config(layer, layerTitle, stateList, enabledIndex);
        }

        public void ShowDebug()
        {
            _controller.ShowMe();
        }

        public void HideDebug()
        {
            _controller.HideMe();
        }
    }
}
