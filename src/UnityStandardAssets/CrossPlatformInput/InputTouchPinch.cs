/*
 * Turns a two-finger pinch into a value for one virtual axis, named Mouse ScrollWheel by default,
 * which is the axis SceneOrbit reads as zoom. The axis is registered on every enable and removed
 * on every disable. Update starts a pinch when the touch count becomes 2, updates it while more
 * than one touch remains, and sends 0 when it ends.
 */
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputTouchPinch : MonoBehaviour
    {
        #region Var

        public string PinchAxisName = "Mouse ScrollWheel";

        private CrossPlatformInputManager.VirtualAxis _pinchVirtualAxis;

        private float _axisValue;
        private float _pinchCurrent;
        private int _lastFrameTouchCount;
        private bool _pinching;

        private float TouchRangeOfScreen = 0.01f;

        #endregion

        #region Delegates

        #endregion

        #region Methods

        public void Register()
        {
            Debug.Log("[InputTouchPinch.Register]");
            if (!string.IsNullOrEmpty(PinchAxisName) && _pinchVirtualAxis == null)
            {
                _pinchVirtualAxis = new CrossPlatformInputManager.VirtualAxis(PinchAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(_pinchVirtualAxis);
            }
        }

        public void UnRegister()
        {
            if (CrossPlatformInputManager.AxisExists(PinchAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(PinchAxisName);
            }
            _pinchVirtualAxis = null;
        }

        #endregion

        #region MonoBehaviour Methods

        private void OnEnable()
        {
            Register();
        }

        private void OnDisable()
        {
            UnRegister();
        }

        private void Start ()
        {
            
        }
        
        private void Update()
        {
            if (Input.touchCount == 2 && _lastFrameTouchCount != Input.touchCount)
            {
                _pinching = true;
                // Reference distance between the two fingers that later frames compare against.
                _pinchCurrent = Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                OnPinchStart();
            }

            if (_pinching)
            {
                if (Input.touchCount > 1)
                {
                    OnPinchUpdate(Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position));
                }
                else
                {
                    _pinching = false;
                    OnPinchEnd();
                }
            }

            _lastFrameTouchCount = Input.touchCount;
        }

        #endregion

        #region Private Methods

        private void OnPinchStart()
        {

        }

        private void OnPinchUpdate(float current)
        {
            // With a screen height of 1000, sh is 10. Fingers 5 pixels further apart than the
            // reference give InverseLerp 0.75 and an axis value of 0.5, and changes beyond 10
            // pixels clamp to ±1.
            var sh = Screen.height * TouchRangeOfScreen;
            var v = Mathf.InverseLerp(-sh, sh, current - _pinchCurrent);
            _axisValue  = Mathf.Lerp(-1, 1, v);

            UpdateVirtualAxes(_axisValue);

            // The reference moves 10% toward the current distance each frame, so fingers held
            // still let the value settle toward 0.
            _pinchCurrent = Mathf.Lerp(_pinchCurrent, current, 0.1f);
        }

        private void OnPinchEnd()
        {
            _axisValue = 0;
            UpdateVirtualAxes(_axisValue);
        }

        private void UpdateVirtualAxes(float value)
        {
            // Expects Register to have created the axis; OnEnable does this before any Update.
            _pinchVirtualAxis.Update(value);
        }

        #endregion
    }
}
