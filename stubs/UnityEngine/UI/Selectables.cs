// Stands in for UnityEngine.UI's controls: Selectable, Button, Toggle, ToggleGroup, Slider and InputField (state and UnityEvents).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        // Unity's default target graphic is the Graphic on the same object.
        public Image image => GetComponent<Graphic>() as Image;

        /// <summary>
        /// Unity also returns false when a parent CanvasGroup blocks interaction; this stub looks
        /// only at interactable.
        /// </summary>
        public virtual bool IsInteractable() => interactable;

        internal string State(string state) => interactable ? state : (state == null ? "" : state + " ") + "interactable=false";
        internal override string DescribeState() => State(null);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool _is_on;
        ToggleGroup _group;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => _is_on; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // A toggle belongs to its group's list while it is active and enabled, as in Unity.
        public ToggleGroup group
        {
            get => _group;
            set
            {
                _group?.Unregister(this);
                _group = value;
                if (_group == null || !IsActive()) return;
                _group.RegisterToggle(this);
                if (_is_on) _group.NotifyToggleOn(this, true);
            }
        }

        protected virtual void OnEnable() { if (_group != null) { _group.RegisterToggle(this); if (_is_on) _group.NotifyToggleOn(this, true); } }
        protected virtual void OnDisable() => _group?.Unregister(this);

        void Set(bool value, bool sendCallback)
        {
            if (_is_on == value) return;
            _is_on = value;
            // With Unity's default allowSwitchOff of false, a ToggleGroup keeps its last toggle
            // on; this stub lets it go off, leaving no toggle of the group on.
            if (value && _group != null && _group.isActiveAndEnabled && IsActive()) _group.NotifyToggleOn(this, sendCallback);
            if (sendCallback) onValueChanged.Invoke(value);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }

        internal override string DescribeState() => State("isOn=" + (_is_on ? "true" : "false"));
    }

    public class ToggleGroup : UIBehaviour
    {
        readonly List<Toggle> _toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) => _toggles.Remove(toggle);

        // Switching one toggle on switches the others of the group off.
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (Toggle t in _toggles.ToArray())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }

        public void SetAllTogglesOff(bool sendCallback = true) => NotifyToggleOn(null, sendCallback);
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float _value;

        /// <summary>
        /// Changing minValue or maxValue leaves value as it is here; Unity's Slider clamps it again
        /// to the new range and calls onValueChanged if it moves.
        /// </summary>
        public float minValue { get; set; } = 0;
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetValueWithoutNotify(float input) => _value = Mathf.Clamp(input, minValue, maxValue);

        internal override string DescribeState() => State("value=" + _value.ToString(CultureInfo.InvariantCulture));
    }

    public class InputField : Selectable
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        public string text { get; set; } = "";
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        internal override string DescribeState() => State("text=\"" + (text ?? "").Replace("\n", "\\n") + "\"");
    }
}
