/*
 * Drives one vertical virtual axis from two UI buttons: pressing the negative button sets -1,
 * pressing the positive one sets +1, and releasing either sets 0. Register creates the axis and
 * hooks pointer down and up on each assigned button through ObjectEventListener; UnRegister
 * removes the axis and the hooks. OnEnable and OnDisable do nothing, so both must be called
 * explicitly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Base;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputUI2Button : MonoBehaviour
    {
        #region Var

        public string VerticalAxisName = "Vertical";

        public Button BtNegative;
        public Button BtPositive;

        private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;

        #endregion

        #region Delegates

        #endregion

        #region Methods

        public void Register()
        {
            // Handlers are attached only when the axis is newly created, so calling Register twice
            // does not attach them twice.
            if (!string.IsNullOrEmpty(VerticalAxisName) && _verticalVirtualAxis == null)
            {
                _verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(VerticalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(_verticalVirtualAxis);

                if (BtNegative != null)
                {
                    ObjectEventListener.Get(BtNegative.gameObject).PointerDownEvent += OnBtNegativeDown;
                    ObjectEventListener.Get(BtNegative.gameObject).PointerUpEvent += OnBtNegativeUp;
                }

                if (BtPositive != null)
                {
                    ObjectEventListener.Get(BtPositive.gameObject).PointerDownEvent += OnBtPositiveDown;
                    ObjectEventListener.Get(BtPositive.gameObject).PointerUpEvent += OnBtPositiveUp;
                }
            }
        }

        public void UnRegister()
        {
            if (CrossPlatformInputManager.AxisExists(VerticalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(VerticalAxisName);
            }
            // Cleared even if the axis did not exist, so Register can create it again.
            _verticalVirtualAxis = null;

            if (BtNegative != null)
            {
                ObjectEventListener.Get(BtNegative.gameObject).PointerDownEvent -= OnBtNegativeDown;
                ObjectEventListener.Get(BtNegative.gameObject).PointerUpEvent -= OnBtNegativeUp;
            }

            if (BtPositive != null)
            {
                ObjectEventListener.Get(BtPositive.gameObject).PointerDownEvent -= OnBtPositiveDown;
                ObjectEventListener.Get(BtPositive.gameObject).PointerUpEvent -= OnBtPositiveUp;
            }
        }

        /// <summary>
        /// Needs a registered axis, since it updates _verticalVirtualAxis directly.
        /// </summary>
        public void Reset()
        {
            _verticalVirtualAxis.Update(0);
        }

        #endregion

        #region MonoBehaviour Methods

        private void OnEnable()
        {
            
        }

        private void OnDisable()
        {

        }

        private void Start()
        {
            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Like the other button handlers, this runs only while Register's subscriptions are in
        /// place and writes straight to the axis.
        /// </summary>
        private void OnBtNegativeDown(Transform tf, PointerEventData data)
        {
            _verticalVirtualAxis.Update(-1);
        }

        private void OnBtNegativeUp(Transform tf, PointerEventData data)
        {
            _verticalVirtualAxis.Update(0);

            // With no positive button, releasing the negative one sets +1 instead of resting at 0,
            // so a single button flips the axis between -1 and +1.
            if (BtPositive == null)
            {
                _verticalVirtualAxis.Update(1);
            }
        }
        
        private void OnBtPositiveDown(Transform tf, PointerEventData data)
        {
            _verticalVirtualAxis.Update(1);
        }

        private void OnBtPositiveUp(Transform tf, PointerEventData data)
        {
            _verticalVirtualAxis.Update(0);

            // The mirror case: with only the positive button, its release sets -1.
            if (BtNegative == null)
            {
                _verticalVirtualAxis.Update(-1);
            }
        }
        #endregion
    }
}
