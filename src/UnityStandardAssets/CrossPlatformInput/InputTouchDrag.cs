/*
 * Turns a one-finger touch drag into values for two virtual axes, named Mouse X and Mouse Y by
 * default, which are the axes SceneOrbit reads for rotation. Update begins a drag when exactly one
 * touch is present and the touch count differs from the last frame. It feeds each frame's touch
 * position to OnDragUpdate while that single touch lasts, and ends the drag with zeroed axes once
 * the count changes. Axis values are raw pixel offsets from a start point that slowly follows the
 * finger. With AutoRegister, the axes are registered on enable and removed on disable.
 */
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputTouchDrag : MonoBehaviour
    {
        #region Var

        public string HorizontalAxisName = "Mouse X";
        public string VerticalAxisName = "Mouse Y";
        public bool AutoRegister; // Turn on/off base input

        private CrossPlatformInputManager.VirtualAxis _horizontalVirtualAxis;
        private CrossPlatformInputManager.VirtualAxis _verticalVirtualAxis;

        /// <summary>
        /// Kept so that a drag starts only on a change in touch count, such as 0 to 1 or 2 to 1,
        /// not on every frame with one touch.
        /// </summary>
        private int _lastFrameTouchCount;
        private bool _mouseButtonDown0;
        private bool _dragging;

        [SerializeField]
        private Vector2 _axisValue = Vector2.zero;

        private float TouchRangeOfScreen = 50f;
        private float delay = 0.05f;
        private Vector2 _dragPosStart = Vector2.zero;

        #endregion

        #region Delegates

        #endregion

        #region Methods

        /// <summary>
        /// Creates each named axis once; the null check stops duplicate registration.
        /// </summary>
        public void Register()
        {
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
            // Cleared even when no axis of that name existed, so Register can create it again.
            _horizontalVirtualAxis = null;

            if (CrossPlatformInputManager.AxisExists(VerticalAxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(VerticalAxisName);
            }
            _verticalVirtualAxis = null;
        }

        /// <summary>
        /// Clears only the stored values; the axes keep their last value until UpdateVirtualAxes
        /// runs.
        /// </summary>
        public void Reset()
        {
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
            
        }
        
        private void Update()
        {
            if (Input.touchCount == 1 && _lastFrameTouchCount != Input.touchCount)
            {
                _dragging = true;
                // A new drag moves the start point to the finger, so no offset carries over from
                // an earlier drag.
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
                    _dragging = false;
                    OnDragEnd();
                }
            }

            _lastFrameTouchCount = Input.touchCount;
        }

        #endregion

        #region Private Methods

        private void OnDragStart()
        {
            
        }

        private void OnDragUpdate(Vector2 current)
        {
            // Offsets are in pixels, not scaled to -1..1: a start of (100, 100) with the finger at
            // (130, 90) gives (30, -10).
            _axisValue.x = current.x - _dragPosStart.x;
            _axisValue.y = current.y - _dragPosStart.y;

            UpdateVirtualAxes(_axisValue);

            // The start point moves delay * deltaTime of the way toward the finger, about 0.0008
            // at 60 frames per second, so a held finger keeps a nearly constant offset.
            _dragPosStart = Vector2.Lerp(_dragPosStart, current, delay * Time.deltaTime);
        }

        private void OnDragEnd()
        {
            // Reset zeroes the value first, so this sends 0 to both axes.
            Reset();
            UpdateVirtualAxes(_axisValue);
        }

        private void UpdateVirtualAxes(Vector2 value)
        {
            // The axes are there only while registered.
            _horizontalVirtualAxis?.Update(value.x);
            _verticalVirtualAxis?.Update(value.y);
        }

        private void On_InputController_DragStart(Vector3 clickPosition, bool isLongTap)
        {
        }

        private void On_InputController_DragUpdate(Vector3 dragPosStart, Vector3 dragPosCurrent, Vector3 correctionOffset)
        {
            var sw = Screen.width * TouchRangeOfScreen;
            var sh = Screen.height * TouchRangeOfScreen;
            _axisValue.x = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-sw, sw, dragPosCurrent.x - dragPosStart.x));
            _axisValue.y = Mathf.Lerp(-1, 1, Mathf.InverseLerp(-sh, sh, dragPosCurrent.y - dragPosStart.y));
        }

        private void On_InputController_DragStop(Vector3 dragStopPos, Vector3 dragFinalMomentum)
        {
            Reset();
        }
        #endregion
    }
}
