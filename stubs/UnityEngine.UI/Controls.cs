// Stand-in for UnityEngine.UI controls: Selectable, Button, Toggle with ToggleGroup, Slider and InputField.
// They keep their values and raise their events: a tap is Button.OnPointerClick (or onClick.Invoke()); Toggle.isOn
// raises onValueChanged and turns the other toggles of its group off; Slider.value is clamped and raises
// onValueChanged on a change; InputField.text raises onValueChanged, and ending an edit is onEndEdit.Invoke(text).
// A toggle that a placeholder supplies joins the group of its parent, the row that the missing layout holds. When
// one of that row turns on, every other one is turned off and told so, even one already off: a placeholder does not
// hold which page starts shown.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() { return interactable; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent onClickField = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return onClickField; } set { onClickField = value; } }

        // A tap: like Unity, only an active, interactable button raises onClick.
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClickField.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool isOnField;
        ToggleGroup groupField;

        public ToggleGroup group
        {
            get { return groupField; }
            set
            {
                if (groupField != null) groupField.UnregisterToggle(this);
                groupField = value;
                if (value == null) return;
                value.RegisterToggle(this);
                if (isOnField) value.NotifyToggleOn(this);
            }
        }

        // A placeholder's toggle joins its parent's row. The row lets a toggle switch off, so one alone in it still can.
        internal void JoinRow()
        {
            ToggleGroup row = transform.parent != null ? transform.parent.GetComponent<ToggleGroup>() : null;
            if (row == null) return;
            row.placeholderRow = true;
            row.allowSwitchOff = true;
            group = row;
        }

        public bool isOn
        {
            get { return isOnField; }
            set
            {
                if (isOnField == value) return;
                isOnField = value;
                if (groupField != null)
                {
                    groupField.RegisterToggle(this);
                    if (value) groupField.NotifyToggleOn(this);
                    else if (!groupField.allowSwitchOff && !groupField.AnyTogglesOn()) { isOnField = true; return; }
                }
                onValueChanged.Invoke(isOnField);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> toggles = new List<Toggle>();
        internal bool placeholderRow;
        public bool allowSwitchOff { get; set; }

        public void RegisterToggle(Toggle toggle) { if (!toggles.Contains(toggle)) toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { toggles.Remove(toggle); }
        public bool AnyTogglesOn() { return toggles.Exists(t => t != null && t.isOn); }

        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle && t != null)
                {
                    if (t.isOn) t.isOn = false;
                    else if (placeholderRow) t.onValueChanged.Invoke(false);
                }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        float valueField;

        public float value { get { return valueField; } set { Set(value); } }

        void Set(float v)
        {
            v = Mathf.Clamp01(v);
            if (v == valueField) return;
            valueField = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }

        SubmitEvent onEndEditField = new SubmitEvent();
        OnChangeEvent onValueChangedField = new OnChangeEvent();
        string textField = "";

        public SubmitEvent onEndEdit { get { return onEndEditField; } set { onEndEditField = value; } }
        public OnChangeEvent onValueChanged { get { return onValueChangedField; } set { onValueChangedField = value; } }

        public string text
        {
            get { return textField; }
            set
            {
                value = value ?? "";
                if (value == textField) return;
                textField = value;
                onValueChangedField.Invoke(value);
            }
        }
    }
}
