/*
 * Asks the UIManager to disable a configured layer when this object is left-clicked, when it is
 * enabled, or both, as chosen by bit flags. The request is sent at once or after a delay in scaled
 * or real time.
 */
namespace Branevia.UI.Base.Components
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class DisableLayerComponent : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler
    {
        [Flags]
        public enum EDisableLayerBehaviour
        {
            /// <summary>
            /// Each flag is a single bit so the two can be combined. A stored value of 3 enables
            /// both the click and the enable behaviour.
            /// </summary>
            DisableLayerOnClick = 1 << 0,
            DisableLayerOnEnable = 1 << 1
        }

        [SerializeField]
        [HideInInspector]
        private int _layer;

        [SerializeField]
        [HideInInspector]
        private float _delayTime;

        [SerializeField]
        private bool _unscaledTime;

        [SerializeField]
        [HideInInspector]
        private int _disableLayerBehaviour = (int)EDisableLayerBehaviour.DisableLayerOnClick;

        public int Layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

        public int DisableLayerBehavour
        {
            get { return _disableLayerBehaviour; }
            set { _disableLayerBehaviour = value; }
        }

        public float DelayTime
        {
            get { return _delayTime; }
            set { _delayTime = value; }
        }

        private bool IsBehaviourEnabled(EDisableLayerBehaviour behaviour)
        {
            // Tests one bit of the stored mask. With a mask of 2, DisableLayerOnClick gives 1 & 2
            // = 0, so clicks are ignored.
            return (_disableLayerBehaviour & (int)behaviour) > 0;
        }

        private void OnEnable()
        {
            if (IsBehaviourEnabled(EDisableLayerBehaviour.DisableLayerOnEnable))
            {
                DisableLayer();
            }
        }

        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData pEventData)
        {
            if (IsBehaviourEnabled(EDisableLayerBehaviour.DisableLayerOnClick))
            {
                if (pEventData.button != UnityEngine.EventSystems.PointerEventData.InputButton.Left)
                {
                    return;
                }

                DisableLayer();
            }
        }

        private void DisableLayer()
        {
            // A delay of zero or less disables the layer at once, while a positive delay waits in
            // a coroutine, which Unity stops if this object is deactivated or destroyed first.
            if (_delayTime > 0)
            {
                this.StartCoroutine(DisableAfterDelay());
            }
            else
            {
                UIManager.Instance.DisableLayer(_layer);
            }
        }

        public IEnumerator DisableAfterDelay()
        {
            // WaitForSecondsRealtime ignores Time.timeScale, so the layer is still disabled while
            // the game is paused. WaitForSeconds does not advance while the time scale is zero.
            if (_unscaledTime)
            {
                yield return new WaitForSecondsRealtime(_delayTime);
            }
            else
            {
                yield return new WaitForSeconds(_delayTime);
            }
            UIManager.Instance.DisableLayer(_layer);
        }
    }
}
