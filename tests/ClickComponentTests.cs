using Branevia.Messaging;
using Branevia.UI.Base.Components;
using Branevia.UI.Base.Data;
using Branevia.UI.View;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Branevia.UI.Tests
{
    /// <summary>
    /// The components that change states when clicked.
    /// </summary>
    public class ClickComponentTests : EngineTest
    {
        /// <summary>
        /// Adds a T filled from the JSON to a new child of Root and returns that child, so the test
        /// can click it or switch it on and off.
        /// </summary>
        private GameObject Control<T>(string name, string json) where T : Component
        {
            GameObject control = Child(Root, name);
            Add<T>(control, json);
            return control;
        }

        [Fact]
        public void ChangeStateComponentChangesOnLeftClickOrSubmitWhenItsControlAllows()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            GameObject button = Child(Root, "Button");
            Button buttonControl = Add<Button>(button);
            Add<ChangeStateComponent>(button, "{\"_state\": \"Game\", \"_possibleStateList\": [\"Game\", \"Shop\"]}");
            GameObject toggle = Child(Root, "Toggle");
            Add<Toggle>(toggle);
            Add<ChangeStateComponent>(toggle, "{\"_state\": \"Pause\"}");
            Run();

            // Neither the right click nor a left click on a Button that is not interactable may
            // change anything, so Menu stays the only state.
            Engine.Click(button, PointerEventData.InputButton.Right);
            buttonControl.interactable = false;
            Engine.Click(button);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);

            buttonControl.interactable = true;
            // Submit counts as a click here. No state of the possible list has been current yet,
            // so the component goes to its own _state, Game.
            Engine.Submit(button);
            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);

            // The last state of its possible list that became current is the one it changes to,
            // with the context it came with.
            var context = new UIContext();
            Manager.ChangeState("Shop", context);
            Manager.ChangeState("Menu");
            // Game and then Shop were current in turn. Shop came later, so the click returns to
            // Shop rather than to _state Game.
            Engine.Click(button);
            Assert.Equal(new[] { "Shop" }, Manager.CurrentStates);
            Assert.Same(context, Manager.CurrentStateContextMap[0].Value);

            // The click turns the toggle on first; turning it off changes nothing.
            Engine.Click(toggle);
            Assert.Equal(new[] { "Shop", "Pause" }, Manager.CurrentStates);
            // Pause sits in layer 1, after Shop in layer 0. Once Pause is dropped, the click that
            // turns the toggle off must leave Shop as it is.
            Manager.DisableLayer(1);
            Engine.Click(toggle);
            Assert.Equal(new[] { "Shop" }, Manager.CurrentStates);
        }

        [Fact]
        public void ChangeStateComponentDispatchesOnEnableAndOnItsState()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            GameObject onEnable = Control<ChangeStateComponent>("OnEnable", "{\"_state\": \"Pause\", \"_dispatchOnEnable\": true}");
            // Deactivated before Run, so Pause can only come from the SetActive(true) below.
            onEnable.SetActive(false);
            GameObject tab = Child(Root, "Tab");
            Toggle tabToggle = Add<Toggle>(tab);
            Add<ChangeStateComponent>(tab, "{\"_state\": \"Game\", \"_dispatchClick\": true}");
            Run();

            onEnable.SetActive(true);
            Assert.Equal(new[] { "Menu", "Pause" }, Manager.CurrentStates);

            // A change to Game made elsewhere must turn on the tab's toggle, whose component names
            // Game as its state.
            Manager.ChangeState("Game");
            Assert.True(tabToggle.isOn);
        }

        [Fact]
        public void ChangeStateComponentKeepsGroupedTogglesInStepWithTheStates()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            ToggleGroup group = Add<ToggleGroup>(Child(Root, "Group"));
            var toggles = new Toggle[2];
            string[] states = { "Game", "Shop" };
            for (int i = 0; i < 2; i++)
            {
                GameObject tab = Child(Root, states[i]);
                toggles[i] = Add<Toggle>(tab);
                Set(toggles[i], "_group", group);
                Add<ChangeStateComponent>(tab, "{\"_state\": \"" + states[i] + "\", \"_forceStateSync\": true}");
            }

            Run();
            Manager.ChangeState("Shop");
            // A frame passes after each state change before the toggles are checked. Menu, set
            // below, is named by neither tab, so Shop's toggle must go off.
            Engine.Frame(0.1f);

            Assert.False(toggles[0].isOn);
            Assert.True(toggles[1].isOn);

            Manager.ChangeState("Menu");
            Engine.Frame(0.1f);

            Assert.False(toggles[1].isOn);
        }

        [Fact]
        public void DisableLayerComponentDisablesItsLayerAtOnceOrAfterItsDelay()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            GameObject now = Control<DisableLayerComponent>("Now", "{\"_layer\": 1}");
            GameObject scaled = Control<DisableLayerComponent>("Scaled", "{\"_layer\": 0, \"_delayTime\": 0.5}");
            GameObject unscaled = Control<DisableLayerComponent>("Unscaled", "{\"_layer\": 1, \"_delayTime\": 0.5, \"_unscaledTime\": true}");
            GameObject onEnable = Control<DisableLayerComponent>("OnEnable", "{\"_layer\": 0, \"_disableLayerBehaviour\": 2}");
            // Kept inactive until the end, where enabling it must clear layer 0 at once.
            onEnable.SetActive(false);
            Run();
            Manager.ChangeState("Pause");

            Engine.Click(now, PointerEventData.InputButton.Right);
            Assert.Equal(new[] { "Menu", "Pause" }, Manager.CurrentStates);
            Engine.Click(now);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);

            Manager.ChangeState("Pause");
            // With timeScale 0.5, each Frame(0.5f) adds 0.25 of scaled time, as the expected
            // states show. The unscaled 0.5 delay ends after the first frame and drops layer 1
            // (Pause). The scaled delay ends after the second frame and drops layer 0 (Menu).
            Time.timeScale = 0.5f;
            Engine.Click(scaled);
            Engine.Click(unscaled);
            Engine.Frame(0.5f);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
            Engine.Frame(0.5f);
            Assert.Empty(Manager.CurrentStates);

            Manager.ChangeState("Game");
            onEnable.SetActive(true);
            Assert.Empty(Manager.CurrentStates);
        }

        [Fact]
        public void StateFlowGoesToTheMostRecentlyLeftTargetOfTheCurrentState()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            GameObject back = Control<StateFlowComponent>("Back", "{\"_stateFlowList\": [{\"_fromState\": \"Shop\", \"_toState\": \"Menu, Game\"}]}");
            Run();
            var context = new UIContext();

            Manager.ChangeState("Game");
            Manager.ChangeState("Shop", context);
            // From Shop the flow may go to Menu or Game. Game was left more recently, by the
            // change to Shop, so the click goes to Game. Game then holds the context given with
            // that change.
            Engine.Click(back);

            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);
            Assert.Same(context, Manager.CurrentStateContextMap[0].Value);

            Manager.ChangeState("Shop");
            // The injected Menu wins over Game, even though Game was left more recently.
            MessageRouter.Dispatch(new StateFlowComponentInjectStateMessage { State = "Menu" });
            Engine.Click(back);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);

            // Menu has no flow entry, so the click only logs an error.
            Engine.Click(back);
            Assert.Contains("[Error] Could not find a state to go to", Log);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
        }

        [Fact]
        public void StateStackPopsTheRecordedChangesAndForgetsThemWhenDisabled()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            GameObject stack = Control<StateStackComponent>("Stack", "{\"_possibleStateList\": [\"Game\", \"Shop\"]}");
            Run();
            var context = new UIContext();

            // Each change that leaves a listed state records the state left, with the change's context.
            Manager.ChangeState("Game");
            Manager.ChangeState("Shop");
            Manager.ChangeState("Menu", context);
            Engine.Click(stack);
            Assert.Equal(new[] { "Shop" }, Manager.CurrentStates);
            Assert.Same(context, Manager.CurrentStateContextMap[0].Value);
            Engine.Click(stack);
            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);
            // The second click left Shop for Game without recording Shop. The stack is now empty,
            // so the third click changes nothing.
            Engine.Click(stack);
            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);

            Manager.ChangeState("Shop");
            Manager.ChangeState("Menu");
            // The two changes above recorded Game and Shop. Turning the object off and on forgets
            // both, so the click leaves Menu.
            stack.SetActive(false);
            stack.SetActive(true);
            Engine.Click(stack);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
        }
    }
}
