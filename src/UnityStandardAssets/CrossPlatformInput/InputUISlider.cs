/*
 * Feeds a UI Slider into one named virtual axis, mapping the slider's 0..1 position to Min..Max.
 * Register creates the axis and hooks the slider's pointer and value events; with RegisterOnEnable
 * this follows enable and disable. Every frame Update re-reads the slider and pushes the mapped
 * value. Releasing the slider calls Reset, which puts it back at the rest value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Base;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class InputUISlider : MonoBehaviour
    {
        #region Var

        public string AxisName = "Slider";
        public bool RegisterOnEnable = false;
        public bool AutoDefault = false;
        public float DefaultValue = 0.0f;

        public float Min = -1.0f;
        public float Max = 1.0f;

        [SerializeField]
        private Slider Sd;

        private CrossPlatformInputManager.VirtualAxis _virtualAxis;

        private float _axisValue;

        #endregion

        #region Delegates

        #endregion

        #region Methods

        public void Register()
        {
            // Everything is hooked only when the axis is newly created, so repeated calls do not
            // double the listeners.
            if (!string.IsNullOrEmpty(AxisName) && _virtualAxis == null)
            {
                _virtualAxis = new CrossPlatformInputManager.VirtualAxis(AxisName);
                CrossPlatformInputManager.RegisterVirtualAxis(_virtualAxis);

                ObjectEventListener.Get(Sd.gameObject).PointerDownEvent += OnSdPointerDown;
                ObjectEventListener.Get(Sd.gameObject).PointerUpEvent += OnSdPointerUp;
                Sd.onValueChanged.AddListener(OnSdValueChanged);
            }
        }

        public void UnRegister()
        {
            if (CrossPlatformInputManager.AxisExists(AxisName))
            {
                CrossPlatformInputManager.UnRegisterVirtualAxis(AxisName);
            }
            _virtualAxis = null;

            ObjectEventListener.Get(Sd.gameObject).PointerDownEvent -= OnSdPointerDown;
            ObjectEventListener.Get(Sd.gameObject).PointerUpEvent -= OnSdPointerUp;
            Sd.onValueChanged.RemoveListener(OnSdValueChanged);
        }

        public void Reset()
        {
            // The rest value is DefaultValue only when AutoDefault is set, otherwise 0; with Min
            // -1 and Max 1, a value of 0 maps back to slider position 0.5.
            _axisValue = AutoDefault ? DefaultValue : 0;
            Sd.value = Mathf.Lerp(0, 1, Mathf.InverseLerp(Min, Max, _axisValue));
            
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

            // Runs after Register so the rest value reaches a freshly registered axis; without
            // registration, UpdateVirtualAxes skips the axis.
            Reset();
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
            // With Min -1 and Max 1, a slider at 0.75 gives InverseLerp 0.75 and an axis value of
            // 0.5.
            _axisValue = Mathf.Lerp(Min, Max, Mathf.InverseLerp(0, 1, Sd.value));
            UpdateVirtualAxes(_axisValue);
        }

        #endregion

        #region Private Methods

        private void UpdateVirtualAxes(float value)
        {
            // Null while unregistered, so the slider value is then kept only in _axisValue.
            if (_virtualAxis != null)
            {
                _virtualAxis.Update(value);
            }
        }
        #endregion

        #region Private Methods

        #endregion

        #region ObjectEvent Methods
        private void OnSdPointerDown(Transform tf, PointerEventData data)
        {
            
        }

        private void OnSdPointerUp(Transform tf, PointerEventData data)
        {
            Reset();
        }

        private void OnSdValueChanged(float value)
        {
            _axisValue = Mathf.Lerp(Min, Max, Mathf.InverseLerp(0, 1, value));
        }
        #endregion
    }
}
