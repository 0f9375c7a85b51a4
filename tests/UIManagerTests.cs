using System.Collections.Generic;
using Branevia.UI.Base;
using Branevia.UI.Base.Data;
using Branevia.UI.StateValidation;
using Branevia.UI.View;
using UnityEngine;
using Xunit;

namespace Branevia.UI.Tests
{
    /// <summary>
    /// State changes, validation, cooldown and blocking in the UIManager.
    /// </summary>
    public class UIManagerTests : EngineTest
    {
        private readonly List<string> _changes = new List<string>();
        private GameObject _menu;

        private void StartScene(string extraJson = "")
        {
            BuildScene(extraJson);
            _menu = AddView<EmptyView>("Menu", ", \"_transitionOutroTriggers\": [{\"Trigger\": \"Out\", \"FromState\": \"Menu\"}]");
            AddView<EmptyView>("Pause", ", \"_disableMode\": \"DisableCanvas\"");
            Run();
            Manager.OnAfterViewStateChange += (from, to, layer, context) => _changes.Add(from + ">" + to);
        }

        private sealed class Validator : IUIStateValidator
        {
            public bool ValidateState(List<string> currentStateList, ref string targetState)
            {
                if (targetState == "Game")
                {
                    return false;
                }

                targetState = targetState == "Pause" ? "Shop" : targetState;
                return true;
            }
        }

        [Fact]
        public void ChangeStateKeepsOneStatePerLayerAndReportsThem()
        {
            StartScene();

            Manager.ChangeState("Game");
            Manager.ChangeState("Pause");

            Assert.Equal(new[] { "Game", "Pause" }, Manager.CurrentStates);
            Assert.Equal("Pause", Manager.OrderedStates[1]);
            Assert.Null(Manager.OrderedStates[2]);
            Assert.Contains(new KeyValuePair<string, object>("Game", null), Manager.CurrentStateContextMap);
            var list = new List<string> { "Kept" };
            Manager.GetCurrentStatesNonAlloc(list);
            Assert.Equal(new[] { "Kept", "Game", "Pause" }, list);

            Manager.DisableLayer(1);
            Manager.DisableLayer(1);
            Manager.DisableLayer(40);

            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);
            Assert.Null(Manager.OrderedStates[1]);
            Assert.Equal(new[] { "Menu>Game", "NONE>Pause", "Pause>NONE" }, _changes);
        }

        [Fact]
        public void UnknownStateIsWarnedAboutAndChangesNothing()
        {
            StartScene();

            Manager.ChangeState("Nowhere");

            Assert.Contains("[Warning] STATE NOT FOUND: Nowhere", Log);
            Assert.Equal(new[] { "Menu" }, Manager.CurrentStates);
            Assert.Empty(_changes);
        }

        [Fact]
        public void SameStateChangesOnlyWithAnotherContext()
        {
            StartScene();
            var context = new UIContext();

            Manager.ChangeState("Game", context);
            Manager.ChangeState("Game", context);
            Manager.ChangeState("Game", new UIContext());
            Manager.ChangeState("Game");
            Manager.ChangeState("Game", false);

            Assert.Equal(new[] { "Menu>Game", "Game>Game", "Game>Game" }, _changes);
        }

        [Fact]
        public void ValidatorRejectsOrRewritesAndNullIsRefused()
        {
            StartScene();
            Manager.SetUIStateValidator(new Validator());
            Manager.SetUIStateValidator(null);

            Manager.ChangeState("Game");
            Manager.ChangeState("Pause");

            Assert.Contains("[Warning] STATE NOT VALID: Game", Log);
            Assert.Contains("[Warning] uiStateValidator can't be null.", Log);
            Assert.Equal(new[] { "Shop" }, Manager.CurrentStates);

            Manager.UseDefaultUIStateValidator();
            Manager.ChangeState("Game");

            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);
        }

        [Fact]
        public void CooldownQueuesTheLatestChangeOfTheLayerUntilItRunsOut()
        {
            BuildScene(", \"_stateChangeCooldown\": 0.5");
            AddView<EmptyView>("Menu");
            Run();
            Time.timeScale = 0.0f;

            Manager.ChangeState("Game");
            Manager.ChangeState("Menu");
            Manager.ChangeState("Shop");
            Manager.ChangeState("Pause");

            Assert.Equal(new[] { "Game", "Pause" }, Manager.CurrentStates);

            // The cooldown runs in unscaled time and ends when it drops below zero.
            Frames(2, 0.25f);
            Assert.Equal(new[] { "Game", "Pause" }, Manager.CurrentStates);

            Engine.Frame(0.25f);
            Assert.Equal(new[] { "Shop", "Pause" }, Manager.CurrentStates);

            Manager.ChangeState("Menu");
            Manager.ChangeState("Game", true);
            Assert.Equal(new[] { "Game", "Pause" }, Manager.CurrentStates);
        }

        [Fact]
        public void BlockingDropsChangesWhileAViewPlaysItsHideAnimation()
        {
            StartScene(", \"_blockStateChangeDuringTransitions\": true");
            Manager.ChangeState("Game");
            Manager.ChangeState("Shop");

            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);
            Assert.True(_menu.activeSelf);

            _menu.GetComponent<Animator>().Play("Exit");
            Engine.Frame(0.1f);
            Manager.ChangeState("Shop");

            Assert.False(_menu.activeSelf);
            Assert.Equal(new[] { "Shop" }, Manager.CurrentStates);

            // A view with no outro trigger ends its hide at once and blocks nothing.
            Manager.ChangeState("Pause");
            Manager.DisableLayer(1);
            Engine.Frame(0.1f);
            Manager.ChangeState("Game");
            Assert.Equal(new[] { "Game" }, Manager.CurrentStates);
        }

        [Fact]
        public void ContextReachesTheViewsShownByTheState()
        {
            BuildScene();
            GameObject game = AddView<EmptyView>("Game");
            Run();
            var context = new UIContext { ["level"] = "3" };

            Manager.ChangeState("Game", context);

            Assert.Same(context, game.GetComponent<EmptyView>().Context);
            Assert.Equal("3", ((UIContext)game.GetComponent<EmptyView>().Context)["level"]);
        }
    }
}
