/*
 * Turns Unity pointer callbacks on this object into named events on the shared UIEventSystem. Each
 * handler passes its pointer kind to RedispatchEvent, which, when the object counts as
 * interactable, dispatches the event type of every configured entry with that kind. The pointer
 * kind travels as the event's first parameter, which is what PointerEventListener matches against.
 * Awake must run before any handler, since it fetches the event system and the Selectables.
 */
namespace Branevia.UI.Extension
{
    using System;
    using System.Collections.Generic;
    using Base;
    using Pattern.Singleton;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// This class is responsible for dispatching new event based on the list of event listed a particular pointer event.
    /// Drop it in your UI Scene use the available properties to define what events you want on what type of pointer event's that should be dispatched.
    /// </summary>
    public class PointerEventDispatcher : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// One inspector row; several rows may share a pointer kind, and one event type may appear
        /// under several kinds.
        /// </summary>
        [Serializable]
        private class PointerEventEntry
        {
            [SerializeField] public string EventType;
            [SerializeField] public EPointerEventType PointerEventType;
        }

        [SerializeField] private List<PointerEventEntry> _eventList;
        
        private UIEventSystem _eventSystem;
        private Selectable[] _selectableList;

        private void Awake()
        {
            _eventSystem = Singleton<UIEventSystem>.Instance;
            // Selectables are read once here, so ones added to the object later are not
            // considered.
            _selectableList = GetComponents<Selectable>();
        }

        /// <summary>
        /// With no Selectables the object counts as interactable; otherwise at least one must be.
        /// Two buttons, one disabled, gives true; a single disabled button gives false.
        /// </summary>
        private bool IsInteractable()
        {
            bool interactable = _selectableList.Length == 0;
            foreach (var selectable in _selectableList)
            {
                if (selectable.IsInteractable())
                {
                    interactable = true;
                    break;
                }
            }

            return interactable;
        }

        /// <summary>
        /// Matching entries are dispatched in list order.
        /// </summary>
        private void RedispatchEvent(EPointerEventType eventType)
        {
            if (IsInteractable())
            {
                foreach (var pointerEventEntry in _eventList)
                {
                    if (pointerEventEntry.PointerEventType.Equals(eventType))
                    {
                        // The pointer kind is passed as the parameter so listeners can tell, for
                        // example, a click from an enter on the same event name.
                        _eventSystem.DispatchEvent(pointerEventEntry.EventType, pointerEventEntry.PointerEventType);
                    }
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.PointerEnter);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.PointerExit);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.PointerDown);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.PointerUp);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.PointerClick);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.BeginDrag);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            RedispatchEvent(EPointerEventType.EndDrag);
        }
    }
}
