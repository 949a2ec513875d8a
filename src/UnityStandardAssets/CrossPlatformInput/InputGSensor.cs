/*
 * Turns device tilt into values for horizontal and vertical virtual axes of
 * CrossPlatformInputManager. Register creates each named axis once, and UnRegister removes it by
 * name; with RegisterOnEnable these follow enable and disable. Every frame Update maps
 * Input.acceleration x and y to -1..1 and pushes them to whichever axes are registered. A
 * component whose Use flag is off sends 0.
 */
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputGSensor : MonoBehaviour
    {
        #region Var

        public bool UseAxisValueX = true;
        public bool UseAxisValueY = true;
        public bool RegisterOnEnable = false;

        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";

        private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis;
        private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;

        private Vector2 _axisValue = Vector2.zero;

        #endregion

        #region Delegates

        #endregion

        #region Methods

        public void Register()
        {
            // The null check keeps repeated calls from registering an axis twice; an empty name
            // leaves that axis out.
            if (!string.IsNullOrEmpty(HorizontalAxisName) && _horizontalVirtualAxis == null)
            {
                _horizontalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(HorizontalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(_horizontalVirtualAxis);
            }

            if (!string.IsNullOrEmpty(VerticalAxisName) && _verticalVirtualAxis == null)
            {
                _verticalVirtualAxis = new CrossPlatformInputManager.VirtualAxis(VerticalAxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(_verticalVirtualAxis);
            }
        }

        public void UnRegister()
        {
            if (CrossPlatformInputManager.AxisExists(HorizontalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(HorizontalAxisName);
            }
            // Cleared even when no axis of that name existed, so a later Register creates it
            // again.
            _horizontalVirtualAxis = null;

            if (CrossPlatformInputManager.AxisExists(VerticalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(VerticalAxisName);
            }
            _verticalVirtualAxis = null;
        }

        public void Reset()
        {
            _axisValue = Vector2.zero;

            UpdateVirtualAxes(_axisValue);
        }

        #endregion

        #region MonoBehaviour Methods

        private void OnEnable()
        {
            if (RegisterOnEnable)
            {
                Register();
            }
        }

        private void OnDisable()
        {
            if (RegisterOnEnable)
            {
                UnRegister();
            }
        }

        private void Start ()
        {

        }

        private void Update()
        {
            // Acceleration from -0.2 to 0.2 spreads over -1 to 1 and clamps beyond that; for
            // example x = 0.1 gives InverseLerp 0.75 and an axis value of 0.5.
            _axisValue.x = UseAxisValueX ? Mathf.Lerp(-1, 1, Mathf.InverseLerp(-0.2f, 0.2f, Input.acceleration.x)) : 0;
            _axisValue.y = UseAxisValueY ? Mathf.Lerp(-1, 1, Mathf.InverseLerp(-0.2f, 0.2f, Input.acceleration.y)) : 0;

            UpdateVirtualAxes(_axisValue);
        }

        #endregion

        #region Private Methods

        private void UpdateVirtualAxes(Vector2 value)
        {
            // Unregistered axes are skipped, so Update and Reset do nothing for them before
            // Register.
            if (_horizontalVirtualAxis != null)
            {
                _horizontalVirtualAxis.Update(value.x);
            }

            if (_verticalVirtualAxis != null)
            {
                _verticalVirtualAxis.Update(value.y);
            }
        }

        #endregion
    }
}
