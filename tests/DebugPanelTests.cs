using System.Collections.Generic;
using System.Linq;
using Branevia.UI.Debugger;
using Branevia.UI.Debugger.Layer;
using Branevia.UI.Debugger.Layer.State;
using Branevia.UI.View;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Branevia.UI.Tests
{
    /// <summary>
    /// The debug panel: a StateDebuggerView whose row template holds a title, a layer switch and a
    /// state switch template in one toggle group, linked as the scene file links them.
    /// </summary>
    public class DebugPanelTests : EngineTest
    {
        private GameObject _panel;

        private StateDebuggerView BuildPanel()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            _panel = AddView<StateDebuggerView>("");
            GameObject row = Child(_panel, "Row");
            LayerDebugComponent layer = Add<LayerDebugComponent>(row);
            ToggleGroup group = Add<ToggleGroup>(row);
            Set(layer, "_titleText", Add<Text>(Child(row, "Title")));
            Set(layer, "_disableLayerDebugComponent", Switch<DisableLayerDebugComponent>(row, "LayerSwitch", group));
            Set(layer, "_changeStateDebugComponent", Switch<ChangeStateDebugComponent>(row, "StateSwitch", group));
            var view = _panel.GetComponent<StateDebuggerView>();
            Set(view, "_layerDebugComponent", layer);
            Run();
            return view;
        }

        private static T Switch<T>(GameObject row, string name, ToggleGroup group) where T : Component
        {
            GameObject stateSwitch = Child(row, name);
            Toggle toggle = Add<Toggle>(stateSwitch);
            Set(toggle, "_group", group);
            Text text = Add<Text>(stateSwitch);
            T component = Add<T>(stateSwitch);
            Set(component, "_stateToggle", toggle);
            Set(component, "_buttonText", text);
            return component;
        }

        /// <summary>
        /// Each shown row: its title, then its state switches, an on one marked with a star.
        /// </summary>
        private List<string> Rows()
        {
            return _panel.GetComponentsInChildren<LayerDebugComponent>(false).Select(row =>
                row.GetComponentInChildren<Text>().text + ":" + string.Concat(
                    row.GetComponentsInChildren<ChangeStateDebugComponent>(false).Select(state =>
                        " " + state.GetComponent<Text>().text + (state.GetComponent<Toggle>().isOn ? "*" : "")))).ToList();
        }

        private GameObject SwitchNamed<T>(string text) where T : Component
        {
            return _panel.GetComponentsInChildren<T>(false).First(component => component.GetComponent<Text>().text == text).gameObject;
        }

        [Fact]
        public void BracketKeysShowAPanelOfLayersWhoseSwitchesChangeStates()
        {
            BuildPanel();

            Engine.PressKey(KeyCode.LeftBracket);
            Engine.Frame(0.1f);

            Assert.True(_panel.activeSelf);
            Assert.Equal(new[] { "Layer 0: Menu* Game Shop", "Layer 1: Pause", "Layer 31: DEBUG_STATE_TEMP*" }, Rows());

            Engine.Click(SwitchNamed<ChangeStateDebugComponent>("Game"));
            Assert.Equal(new[] { "Game", "DEBUG_STATE_TEMP" }, Manager.CurrentStates);
            Assert.Equal("Layer 0: Menu Game* Shop", Rows()[0]);

            Engine.Click(SwitchNamed<DisableLayerDebugComponent>("Layer 0"));
            Assert.Equal(new[] { "DEBUG_STATE_TEMP" }, Manager.CurrentStates);

            Engine.PressKey(KeyCode.RightBracket);
            Engine.Frame(0.1f);

            Assert.False(_panel.activeSelf);
            Assert.Empty(Manager.CurrentStates);
            Assert.DoesNotContain(_panel.GetComponentsInChildren<LayerDebugComponent>(true), row => row.gameObject.activeSelf);
        }

        [Fact]
        public void ShowDebugAndHideDebugDoTheSameFromCode()
        {
            StateDebuggerView view = BuildPanel();

            view.ShowDebug();
            Assert.True(_panel.activeSelf);
            Assert.Equal(3, Rows().Count);

            view.HideDebug();
            Assert.False(_panel.activeSelf);
            Assert.DoesNotContain(Manager.DebugState, Manager.CurrentStates);
        }

        [Fact]
        public void PanelWithoutItsRowTemplateLogsAndRemovesItself()
        {
            var panel = new GameObject("Panel");
            panel.AddComponent<StateDebuggerView>();

            Assert.Contains("[Error] Layer Template not serialized", Log);
            Assert.Null(panel.GetComponent<StateDebuggerView>());
        }
    }
}
