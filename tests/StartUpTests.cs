using System.Collections.Generic;
using Branevia.Pattern.Singleton;
using Branevia.UI.Debugger.State;
using Branevia.UI.View;
using UnityEngine;
using Xunit;

namespace Branevia.UI.Tests
{
    /// <summary>
    /// UIConfiguration.Start, its debug logging and its state queries.
    /// </summary>
    public class StartUpTests : EngineTest
    {
        [Fact]
        public void StartRegistersStatesBindsEveryViewAndAppliesTheDefaults()
        {
            BuildScene();
            GameObject menu = AddView<EmptyView>("Menu");
            GameObject pause = AddView<EmptyView>("Pause");
            pause.SetActive(false);

            Run();

            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
            Assert.Equal(1, Manager.PossibleStateMap["Pause"]);
            Assert.True(menu.activeSelf);
            Assert.DoesNotContain("NOT FOUND", Log);

            // The view that was inactive was bound too.
            Manager.ChangeState("Pause");
            Assert.True(pause.activeSelf);
        }

        [Fact]
        public void WithNoViewAnywhereStartStillAppliesTheDefaults()
        {
            BuildScene();

            Run();

            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
        }

        [Fact]
        public void WithNoViewUnderItStartBindsTheViewsOfTheScene()
        {
            BuildScene();
            var elsewhere = new GameObject("Elsewhere");
            elsewhere.SetActive(false);
            GameObject game = AddView<EmptyView>("Game", parent: elsewhere);

            Run();
            Manager.ChangeState("Game");

            Assert.True(game.activeSelf);
        }

        [Fact]
        public void ForcedActiveViewsGetTheDefaultsOnceEveryViewIsHidden()
        {
            BuildScene(", \"_forceActiveViews\": true");
            GameObject menu = AddView<EmptyView>("Menu");
            GameObject game = AddView<EmptyView>("Game", ", \"_transitionOutroTriggers\": [{\"Trigger\": \"Out\"}]");
            menu.SetActive(false);
            game.SetActive(false);

            Run();

            // The game view plays its outro until its animator reaches the exit state.
            Assert.Empty(Manager.CurrentStates);
            Assert.True(game.activeSelf);

            game.GetComponent<Animator>().Play("Exit");
            Engine.Frame(0.1f);

            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
            Assert.True(menu.activeSelf);
            Assert.False(game.activeSelf);
        }

        [Fact]
        public void ConfigurationLoadDebugLogsStartUpUntilDisabled()
        {
            UIDebugStateManager debug = Singleton<UIDebugStateManager>.Instance;
            debug.EnableDebug(EUIDebugState.ConfigurationLoad);
            BuildScene();
            AddView<EmptyView>("Menu");
            Run();

            Assert.Contains("[Warning] Trying to set default states", Log);

            debug.DisableDebug(EUIDebugState.ConfigurationLoad);
            int logged = Log.Length;
            BuildScene();
            AddView<EmptyView>("Game");
            Run();

            Assert.DoesNotContain("Trying to set default states", Log.Substring(logged));
        }

        [Fact]
        public void QueriesListTheLayersAndStatesOfTheStateMap()
        {
            BuildScene();

            Assert.Equal(new List<int> { 0, 1 }, Config.GetPossibleLayers());
            Assert.Equal(new[] { "NONE", "Menu", "Game", "Shop", "Pause" }, Config.GetAllPossibleStates());
            Assert.Equal(new[] { "Menu", "Game", "Shop", "Pause" }, Config.GetPossibleStates());
            Assert.Equal(new[] { "Pause" }, Config.GetPossibleStatesInLayer(1));
            Assert.Equal(new[] { "NONE", "Menu", "Game", "Shop" }, Config.GetAllPossibleStatesInLayer(0));
        }
    }
}
