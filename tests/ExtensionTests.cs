using System.Collections.Generic;
using System.Linq;
using Branevia.Pattern.Singleton;
using Branevia.UI.Base;
using Branevia.UI.Extension;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Branevia.UI.Tests
{
    /// <summary>
    /// The event hub and the UI extension components.
    /// </summary>
    public class ExtensionTests : EngineTest
    {
        private static UIEventSystem Hub => Singleton<UIEventSystem>.Instance;

        [Fact]
        public void EventSystemDispatchesWithParametersToItsCurrentListeners()
        {
            var heard = new List<string>();
            UIEventSystem.UIEventListener first = (type, parameters) => heard.Add("first " + type + " " + parameters[0]);
            UIEventSystem.UIEventListener second = (type, parameters) => heard.Add("second " + type + " " + parameters[1]);
            Hub.AddEventListener("sound", first);
            Hub.AddEventListener("sound", second);

            Hub.DispatchEvent("sound", "on", 3);
            Hub.RemoveEventListener("sound", first);
            Hub.DispatchEvent("sound", "off", 4);
            Hub.RemoveEventListener("sound", second);
            Hub.DispatchEvent("sound", "gone", 5);
            Hub.DispatchEvent("unknown");

            Assert.Equal(new[] { "first sound on", "second sound 3", "second sound 4" }, heard);
        }

        [Fact]
        public void ToggleEventsSetOtherTogglesAndFireAnimatorTriggers()
        {
            GameObject root = EmptyScene();
            GameObject source = Child(root, "Source");
            Add<Toggle>(source);
            Add<ToggleEventDispatcher>(source, "{\"_eventType\": \"sound\"}");
            GameObject follower = Child(root, "Follower");
            Toggle followerToggle = Add<Toggle>(follower);
            Add<ToggleEventListenerOnToggle>(follower, "{\"_eventList\": [{\"EventType\": \"sound\", \"OnBehavior\": \"ON\", \"OffBehavior\": \"OFF\"}]}");
            GameObject latch = Child(root, "Latch");
            Toggle latchToggle = Add<Toggle>(latch);
            Add<ToggleEventListenerOnToggle>(latch, "{\"_eventList\": [{\"EventType\": \"sound\", \"OnBehavior\": \"ON\", \"OffBehavior\": \"NONE\"}]}");
            GameObject icon = Child(root, "Icon");
            Add<ToggleEventListenerOnAnimator>(icon, "{\"_eventList\": [{\"EventType\": \"sound\", \"OnBehavior\": \"FadeIn\", \"OffBehavior\": \"FadeOut\"}]}");
            Run();

            Engine.Click(source);
            Assert.True(followerToggle.isOn);
            Assert.True(latchToggle.isOn);

            Engine.Click(source);
            Assert.False(followerToggle.isOn);
            Assert.True(latchToggle.isOn);
            Assert.Equal(new[] { "FadeIn", "FadeOut" }, icon.GetComponent<Animator>().FiredTriggers);
        }

        [Fact]
        public void PointerEventsReachTheListenersWhileTheControlIsInteractable()
        {
            GameObject root = EmptyScene();
            GameObject button = Child(root, "Button");
            Button buttonControl = Add<Button>(button);
            Add<PointerEventDispatcher>(button,
                "{\"_eventList\": [{\"EventType\": \"hover\", \"PointerEventType\": \"PointerEnter\"}, {\"EventType\": \"press\", \"PointerEventType\": \"PointerDown\"}]}");
            GameObject icon = Child(root, "Icon");
            Add<PointerEventListener>(icon,
                "{\"_eventList\": [{\"EventType\": \"hover\", \"PointerEventType\": \"PointerEnter\", \"Animation\": \"Glow\"}," +
                " {\"EventType\": \"hover\", \"PointerEventType\": \"PointerExit\", \"Animation\": \"Never\"}," +
                " {\"EventType\": \"press\", \"PointerEventType\": \"PointerDown\", \"Animation\": \"Squash\"}]}");
            Run();
            var data = new PointerEventData(null);

            Engine.Send<IPointerEnterHandler>(button, handler => handler.OnPointerEnter(data));
            Engine.Send<IPointerDownHandler>(button, handler => handler.OnPointerDown(data));
            Engine.Send<IPointerExitHandler>(button, handler => handler.OnPointerExit(data));
            buttonControl.interactable = false;
            Engine.Send<IPointerEnterHandler>(button, handler => handler.OnPointerEnter(data));

            // An event name listed twice is listened to twice; a trigger set twice is still one.
            Assert.Equal(new[] { "Glow", "Squash" }, icon.GetComponent<Animator>().FiredTriggers.Distinct());
        }

        [Fact]
        public void DropdownFiresEachTriggerOnceByPriorityWaitingOutItsState()
        {
            GameObject root = EmptyScene();
            GameObject dropdown = Child(root, "Dropdown");
            Add<DropdownAnimatorTrigger>(dropdown,
                "{\"_active\": \"Active\", \"_normal\": \"Normal\", \"_highlight\": \"Highlight\", \"_pressed\": \"Pressed\"}");
            Run();
            Animator animator = dropdown.GetComponent<Animator>();
            var data = new PointerEventData(null);

            Engine.Send<IPointerEnterHandler>(dropdown, handler => handler.OnPointerEnter(data));
            Engine.Send<IPointerEnterHandler>(dropdown, handler => handler.OnPointerEnter(data));
            Engine.Send<IPointerDownHandler>(dropdown, handler => handler.OnPointerDown(data));
            Engine.Click(dropdown);
            Engine.Send<IPointerExitHandler>(dropdown, handler => handler.OnPointerExit(data));
            Assert.Equal(new[] { "Highlight", "Pressed", "Active" }, animator.FiredTriggers);

            animator.Play("Normal");
            Engine.Send<ISelectHandler>(dropdown, handler => handler.OnSelect(new BaseEventData(null)));
            Engine.Frame(0.1f);
            Assert.Equal(3, animator.FiredTriggers.Count);

            animator.Play("Idle");
            Engine.Frame(0.1f);
            Assert.Equal("Normal", animator.FiredTriggers[3]);
        }

        [Fact]
        public void ToggleTriggerDrivesTheAnimatorsIsOnBoolAndLogsAMissingParameter()
        {
            GameObject root = EmptyScene();
            GameObject toggle = Child(root, "Toggle");
            Add<Toggle>(toggle);
            Animator animator = Add<Animator>(toggle, "{\"_parameters\": [\"isOn\"]}");
            Add<ToggleTrigger>(toggle);
            GameObject bare = Child(root, "Bare");
            Add<Toggle>(bare);
            Add<Animator>(bare);
            Add<ToggleTrigger>(bare);
            Run();

            Engine.Click(toggle);

            Assert.True(animator.GetBool(Animator.StringToHash("isOn")));
            Assert.Contains("[Error] Could not find IsOn parameter on animator", Log);
        }
    }
}
