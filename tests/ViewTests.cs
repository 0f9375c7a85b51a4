/*
 * Tests how UI views respond to state changes, driven through the shared test scene helpers. Each
 * test builds a scene, adds views with their states and optional JSON settings, and starts the
 * engine with Run. It then switches states through Manager.ChangeState, advances time with
 * Engine.Frame, and checks the GameObjects, animators and controllers. The tracking types below
 * record, in order, what the shared controller is told about its views.
 */
using System.Collections.Generic;
using System.Linq;
using Branevia.UI.Base;
using Branevia.UI.Base.Config;
using Branevia.UI.View;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Branevia.UI.Tests
{
    /// <summary>
    /// Views, their controllers and their animation.
    /// </summary>
    public class ViewTests : EngineTest
    {
        /// <summary>
        /// Controller that records each show, hide and transition in order as text such as "show
        /// GameView". Each view's name is its state list followed by "View".
        /// </summary>
        public sealed class TrackingController : BaseController
        {
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Number of views currently bound to this controller, read from the base class list.
            /// </summary>
            public int ViewCount => _view.Count;

            public AbstractView FirstView => GetView<AbstractView>();

            public override void OnShow(AbstractView pView) => Calls.Add("show " + pView.name);

            public override void OnHide(AbstractView pView) => Calls.Add("hide " + pView.name);

            public override void OnTransition(AbstractView view) => Calls.Add("transition " + view.name);

            /// <summary>
            /// Records "disabled" before the base runs, so the log still shows the call even if the
            /// base tears down the controller.
            /// </summary>
            public override void DisableController()
            {
                Calls.Add("disabled");
                base.DisableController();
            }
        }

        /// <summary>
        /// View that exposes its bound controller, so a test can check that views of the same
        /// controller type share one instance.
        /// </summary>
        public sealed class TrackingView : BaseView<TrackingController>
        {
            public TrackingController Controller => _controller;
        }

        [Fact]
        public void ViewsShowAndHideByStateInEachDisableMode()
        {
            BuildScene();
            GameObject disabled = AddView<EmptyView>("Game");
            // The Canvas sits on a child object, so DisableCanvas must reach below the view's own
            // GameObject.
            Canvas canvas = Add<Canvas>(Child(AddView<EmptyView>("Game", ", \"_disableMode\": \"DisableCanvas\""), "Canvas"));
            GameObject limbo = AddView<EmptyView>("Game", ", \"_disableMode\": \"MoveToLimbo\"");
            // The view starts at z = 3 so the test can see that MoveToLimbo pushes only z far away
            // and that showing restores it.
            limbo.transform.localPosition = new Vector3(1.0f, 2.0f, 3.0f);
            GameObject untouched = AddView<TrackingView>("Game", ", \"_disableMode\": \"DoNothing\"");
            Run();

            // Runs twice so the second pass proves that a hidden view can be shown again and
            // restored in every mode.
            for (int i = 0; i < 2; i++)
            {
                Manager.ChangeState("Game");
                Engine.Frame(0.1f);

                Assert.True(disabled.activeSelf);
                Assert.True(canvas.enabled);
                Assert.Equal(3.0f, limbo.transform.localPosition.z);
                Assert.Equal("show GameView", Manager.FindController<TrackingController>().Calls.Last());

                Manager.ChangeState("Menu");
                Engine.Frame(0.1f);

                Assert.False(disabled.activeSelf);
                Assert.False(canvas.enabled);
                // Limbo moves the view to z below -1e6 but leaves x at 1, so it goes off screen
                // without losing its place.
                Assert.True(limbo.transform.localPosition.z < -1e6f);
                Assert.Equal(1.0f, limbo.transform.localPosition.x);
                // DoNothing leaves the view active, yet its controller is still told of the hide.
                Assert.True(untouched.activeSelf);
                Assert.Equal("hide GameView", Manager.FindController<TrackingController>().Calls.Last());
            }
        }

        [Fact]
        public void ViewBoundLateTakesTheVisibilityOfTheCurrentStates()
        {
            BuildScene();
            AddView<EmptyView>("Menu");
            Run();
            Manager.ChangeState("Pause");

            var later = new GameObject("Later");
            // The parent stays inactive while its views are added, so they first bind after the
            // state has already become Pause.
            later.SetActive(false);
            later.AddComponent<UIConfiguration>();
            GameObject pause = AddView<EmptyView>("Pause", parent: later);
            GameObject game = AddView<EmptyView>("Game", parent: later);
            later.SetActive(true);
            Engine.Frame(0.1f);

            // The Pause view is shown and the Game view hidden at once, matching the current state
            // rather than the Menu state from startup.
            Assert.True(pause.activeSelf);
            Assert.False(game.activeSelf);
        }

        [Fact]
        public void ControllerIsSharedAndToldOfShowsHidesAndTransitions()
        {
            BuildScene();
            TrackingView menu = AddView<TrackingView>("Menu").GetComponent<TrackingView>();
            TrackingView shop = AddView<TrackingView>("Game,Shop").GetComponent<TrackingView>();
            Run();
            TrackingController controller = Manager.FindController<TrackingController>();
            // Clears the calls made at startup so only this test's state changes are recorded.
            controller.Calls.Clear();

            Manager.ChangeState("Game");
            Manager.ChangeState("Shop");

            Assert.Same(controller, menu.Controller);
            Assert.Same(controller, shop.Controller);
            Assert.Same(menu, controller.FirstView);
            // Menu to Game hides Menu and shows the shared view. Game to Shop stays within
            // "Game,Shop", so that view gets a transition rather than a second show.
            Assert.Equal(new[] { "hide MenuView", "show Game,ShopView", "transition Game,ShopView" }, controller.Calls);
        }

        [Fact]
        public void DestroyedViewsAreDroppedAndEmptyControllersGoWithTheScene()
        {
            BuildScene();
            GameObject menu = AddView<TrackingView>("Menu");
            GameObject game = AddView<TrackingView>("Game");
            Run();
            TrackingController controller = Manager.FindController<TrackingController>();

            // The destroyed view is dropped from the controller during the next state change,
            // leaving one view.
            Object.Destroy(menu);
            Manager.ChangeState("Game");

            Assert.Equal(1, controller.ViewCount);
            Assert.Same(game.GetComponent<TrackingView>(), controller.FirstView);

            // After the scene load the empty controller can no longer be found, and the later
            // state change tells it nothing.
            SceneManager.LoadScene("Next");
            controller.Calls.Clear();
            Manager.ChangeState("Menu");

            Assert.Null(Manager.FindController<TrackingController>());
            Assert.Empty(controller.Calls);
        }

        [Fact]
        public void AnimatorTriggersAreChosenByTheFromAndToStates()
        {
            BuildScene();
            GameObject view = AddView<EmptyView>("Game,Shop",
                ", \"_transitionIntroTriggers\": [{\"Trigger\": \"FromMenu\", \"FromState\": \"Menu\"}, {\"Trigger\": \"AnyIntro\", \"FromState\": \"NONE\"}, {\"Trigger\": \"FromMenu\"}]" +
                ", \"_transitionInternalTriggers\": [{\"Trigger\": \"ToGame\", \"ToState\": \"Game\"}, {\"Trigger\": \"ToShop\", \"ToState\": \"Shop\"}]" +
                ", \"_transitionOutroTriggers\": [{\"Trigger\": \"Out\", \"FromState\": \"Shop\", \"ToState\": \"Menu\"}]");
            Run();
            Animator animator = view.GetComponent<Animator>();
            EmptyView emptyView = view.GetComponent<EmptyView>();

            // Trace: Menu to Game picks intro triggers by FromState Menu, and the second
            // "FromMenu" entry adds no second firing. Game to Shop picks ToShop by ToState. Shop
            // to Menu picks the outro Out.
            Manager.ChangeState("Game");
            Manager.ChangeState("Shop");
            Manager.ChangeState("Menu");
            Engine.Frame(0.1f);

            // Every matching trigger fires once, in list order.
            Assert.Equal(new[] { "FromMenu", "AnyIntro", "ToShop", "Out" }, animator.FiredTriggers);
            // The view stays active while its outro plays and is only hidden once the animator
            // reaches the Exit state.
            Assert.True(view.activeSelf);
            Assert.True(emptyView.IsPlayingHideAnimation);

            animator.Play("Exit");
            Engine.Frame(0.1f);

            Assert.False(view.activeSelf);
            Assert.False(emptyView.IsPlayingHideAnimation);
        }

        [Fact]
        public void ViewShownAgainDuringItsOutroEndsTheOutroAndPlaysItsIntro()
        {
            BuildScene();
            GameObject view = AddView<EmptyView>("Game",
                ", \"_transitionIntroTriggers\": [{\"Trigger\": \"In\"}], \"_transitionOutroTriggers\": [{\"Trigger\": \"Out\", \"FromState\": \"Game\"}]");
            Run();

            Manager.ChangeState("Game");
            Manager.ChangeState("Menu");
            Manager.ChangeState("Game");
            Engine.Frame(0.1f);

            // Going back to Game during the outro ends the outro, so the view stays shown and
            // fires In again.
            Assert.True(view.activeSelf);
            Assert.False(view.GetComponent<EmptyView>().IsPlayingHideAnimation);
            Assert.Equal(new[] { "In", "Out", "In" }, view.GetComponent<Animator>().FiredTriggers);

            // The outro that was cut short no longer waits for the exit state.
            view.GetComponent<Animator>().Play("Exit");
            Engine.Frame(0.1f);
            Assert.True(view.activeSelf);
        }

        [Fact]
        public void SecondViewOnAnObjectIsLoggedAsAnError()
        {
            // No scene is built because the error is logged as soon as the second view is added.
            var view = new GameObject("Twice");
            view.AddComponent<EmptyView>();
            view.AddComponent<TrackingView>();

            Assert.Contains("[Error] [AbstractView] There's more than one 'AbstractView' in this gameObject! (Twice)", Log);
        }

        [Fact]
        public void DelaysCountScaledOrUnscaledTimeUnlessIgnored()
        {
            BuildScene();
            GameObject scaled = AddView<EmptyView>("Game", ", \"_introDelay\": 0.5, \"_outroDelay\": 0.5");
            // Switched after AddView so this view counts scaled time, while the other view keeps
            // unscaled time.
            JsonUtility.FromJsonOverwrite("{\"_useUnscaledTime\": false}", scaled.GetComponent<EmptyView>());
            GameObject unscaled = AddView<EmptyView>("Game", ", \"_introDelay\": 0.5");
            Run();
            // With the time scale at 0.5, a 0.5 second frame is 0.25 scaled seconds. The unscaled
            // view's 0.5 delay has passed, but the scaled view needs a second frame.
            Time.timeScale = 0.5f;

            Manager.ChangeState("Game");
            Engine.Frame(0.5f);

            Assert.True(unscaled.activeSelf);
            Assert.False(scaled.activeSelf);

            Engine.Frame(0.5f);
            Assert.True(scaled.activeSelf);

            Manager.ChangeState("Menu");
            Engine.Frame(0.5f);

            // The outro delay is also scaled, so after one frame the view is still active and
            // counts as playing its hide animation.
            Assert.True(scaled.activeSelf);
            Assert.True(scaled.GetComponent<EmptyView>().IsPlayingHideAnimation);

            Engine.Frame(0.5f);
            Assert.False(scaled.activeSelf);

            // With delays ignored, the scaled view shows at once, without waiting for a frame.
            ViewConfiguration.IgnoreDelay = true;
            Manager.ChangeState("Game");
            Assert.True(scaled.activeSelf);
        }

        [Fact]
        public void WorkAskedOfAnInactiveViewIsReplayedWhenItIsEnabled()
        {
            BuildScene();
            GameObject panel = Child(Root, "Panel");
            panel.SetActive(false);
            GameObject view = AddView<EmptyView>("Game,Shop",
                ", \"_transitionIntroTriggers\": [{\"Trigger\": \"In\"}], \"_transitionInternalTriggers\": [{\"Trigger\": \"Swap\"}]", panel);
            Run();
            Animator animator = view.GetComponent<Animator>();

            Manager.ChangeState("Game");
            Manager.ChangeState("Shop");
            // Triggers asked of a view under an inactive parent are not fired yet.
            Assert.Empty(animator.FiredTriggers);

            panel.SetActive(true);
            // Enabling the parent replays the queued work in the order it was asked: the intro,
            // then the Game to Shop transition.
            Assert.Equal(new[] { "In", "Swap" }, animator.FiredTriggers);

            // An outro asked of an inactive view ends at once.
            panel.SetActive(false);
            Manager.ChangeState("Menu");
            Assert.False(view.GetComponent<EmptyView>().IsPlayingHideAnimation);
        }
    }
}
