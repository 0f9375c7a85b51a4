// Stand-in for the Unity engine, written for this project from the calls that its scripts make.
// The controls hold their values and answer clicks; nothing is drawn.

namespace UnityEngine.UI
{
    using System;
    using System.Collections.Generic;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return _interactable;
        }
    }

    public class Button : Selectable
    {
    }

    public class Dropdown : Selectable
    {
    }

    /// <summary>
    /// A click or a submit flips it, except that an on toggle of a group that does not allow
    /// switching off stays on.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private bool _isOn;

        [SerializeField]
        private ToggleGroup _group;

        /// <summary>
        /// A change fires onValueChanged; turning on turns the other toggles of the group off.
        /// </summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }

                _isOn = value;
                if (value && _group != null)
                {
                    _group.TurnOthersOff(this);
                }

                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get { return _group; }
        }

        /// <summary>
        /// An enabled toggle is one of the toggles of the group that its field names.
        /// </summary>
        private void OnEnable()
        {
            if (_group != null && !_group.Toggles.Contains(this))
            {
                _group.Toggles.Add(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Flip();
            }
        }

        public void OnSubmit(BaseEventData eventData)
        {
            Flip();
        }

        private void Flip()
        {
            if (!IsInteractable() || _isOn && _group != null && !_group.allowSwitchOff)
            {
                return;
            }

            isOn = !_isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [SerializeField]
        private bool _allowSwitchOff;

        internal readonly List<Toggle> Toggles = new List<Toggle>();

        public bool allowSwitchOff
        {
            get { return _allowSwitchOff; }
            set { _allowSwitchOff = value; }
        }

        internal void TurnOthersOff(Toggle toggle)
        {
            foreach (Toggle other in Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle toggle in Toggles.ToArray())
            {
                toggle.isOn = false;
            }
        }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField]
        private string _text;

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
