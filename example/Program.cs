// The host's part, done through the stand-in engine in stubs/UnityEngine: it builds a small scene
// in code as a scene file would, runs its frames, and changes to the states named on the command
// line.
namespace Branevia.UI.Example
{
    using System;
    using System.Collections.Generic;
    using Base;
    using Base.Config;
    using UnityEngine;
    using View;

    /// <summary>
    /// A UIConfiguration with two layers (0: Menu and Game, 1: Pause) and one EmptyView per state.
    /// </summary>
    public static class Program
    {
        private const float FrameSeconds = 1.0f / 60.0f;

        private static readonly List<GameObject> _views = new List<GameObject>();

        public static void Main(string[] args)
        {
            // Built inactive, so that every field is filled before the engine wakes the scene.
            var scene = new GameObject("UI");
            scene.SetActive(false);
            JsonUtility.FromJsonOverwrite(
                "{\"_stateMap\": [{\"Layer\": 0, \"StateList\": [\"Menu\", \"Game\"]}, {\"Layer\": 1, \"StateList\": [\"Pause\"]}]," +
                " \"_defaultState\": [{\"Layer\": 0, \"State\": \"Menu\"}]}",
                scene.AddComponent<UIConfiguration>());

            foreach (string state in new[] { "Menu", "Game", "Pause" })
            {
                var view = new GameObject(state + "View");
                view.transform.SetParent(scene.transform, false);
                view.AddComponent<EmptyView>();
                JsonUtility.FromJsonOverwrite("{\"_showOnStateList\": [\"" + state + "\"]}", view.GetComponent<ViewConfiguration>());
                _views.Add(view);
            }

            scene.SetActive(true);
            Engine.Frame(FrameSeconds);
            Print("start-up");

            foreach (string state in args)
            {
                UIManager.Instance.ChangeState(state);
                Engine.Frame(FrameSeconds);
                Print("after " + state);
            }
        }

        private static void Print(string step)
        {
            List<string> shown = _views.FindAll(view => view.activeSelf).ConvertAll(view => view.name);
            Console.WriteLine("{0}: states [{1}], views shown [{2}]", step,
                string.Join(", ", UIManager.Instance.CurrentStates), string.Join(", ", shown));
        }
    }
}
