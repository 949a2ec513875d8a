/*
 * Registers horizontal and vertical virtual axes with CrossPlatformInputManager when AutoRegister
 * is set, and follows single-finger touches with a start position and a dragging flag. Update
 * opens a drag when exactly one touch appears and the count has changed since the last frame. It
 * passes the touch position to OnDragUpdate while that one touch lasts and calls OnDragEnd, which
 * runs Reset, once the count changes. Register and UnRegister work as a pair keyed by the axis
 * names.
 */
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputTouchTapAxis : MonoBehaviour
    {
        #region Var

        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        public bool AutoRegister; // Turn on/off base input

        private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis;
        private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;

        private int _lastFrameTouchCount;
        private bool _mouseButtonDown0;
        private bool _dragging;

        private Vector2 _axisValue = Vector2.zero;
        private Vector2 _dragPosStart = Vector2.zero;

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
            // Cleared whether or not the axis existed, so a later Register creates fresh axes.
            _horizontalVirtualAxis = null;

            if (CrossPlatformInputManager.AxisExists(VerticalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(VerticalAxisName);
            }
            _verticalVirtualAxis = null;
        }

        public void Reset()
        {
            // Sets the start position to zero, not back to the screen centre chosen in Start.
            _axisValue = Vector2.zero;
            _dragPosStart = Vector2.zero;
        }

        #endregion

        #region MonoBehaviour Methods

        private void OnEnable()
        {
            if (AutoRegister)
            {
                Register();
            }
        }

        private void OnDisable()
        {
            if (AutoRegister)
            {
                UnRegister();
            }
        }

        private void Start ()
        {
            // The screen centre serves as the start position until the first touch replaces it.
            _dragPosStart.x = Screen.width * 0.5f;
            _dragPosStart.y = Screen.height * 0.5f;
        }
        
        private void Update()
        {
            // Comparing with last frame's count means a drag starts on a change such as 0 to 1 or
            // 2 to 1, not on every one-touch frame.
            if (Input.touchCount == 1 && _lastFrameTouchCount != Input.touchCount)
            {
                _dragging = true;
                _dragPosStart = Input.GetTouch(0).position;
                OnDragStart();
            }

            if (_dragging)
            {
                if (Input.touchCount == 1)
                {
                    OnDragUpdate(Input.GetTouch(0).position);
                }
                else
                {
                    // Any count other than one, including a second finger, ends the drag.
                    _dragging = false;
                    OnDragEnd();
                }
            }

            // Stored after both checks so the next frame can spot a change in count.
            _lastFrameTouchCount = Input.touchCount;
        }

        #endregion

        #region Private Methods

        private void OnDragStart()
        {

        }

        private void OnDragUpdate(Vector2 current)
        {

        }

        private void OnDragEnd()
        {
            Reset();
            UpdateVirtualAxes(_axisValue);
        }

        private void UpdateVirtualAxes(Vector2 value)
        {
        }

        private void On_InputController_DragStart(Vector3 clickPosition, bool isLongTap)
        {
        }

        private void On_InputController_DragUpdate(Vector3 dragPosStart, Vector3 dragPosCurrent, Vector3 correctionOffset)
        {
        }
        #endregion
    }
}
