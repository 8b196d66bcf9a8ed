// Stand-in for Unity UI's controls (UnityEngine.UI): they hold their state and fire their events on change;
// no input module, no rendering.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _isOn;

        // Under a ToggleGroup at most one toggle is on.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                // The group is taken from the parent here; Unity's Toggle uses its own group
                // field, set independently of the hierarchy.
                var group = transform.parent == null ? null : transform.parent.GetComponent<ToggleGroup>();
                if (value && group != null)
                    foreach (var other in group.ActiveToggles().Where(t => t != this))
                        other.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public IEnumerable<Toggle> ActiveToggles()
        {
            return GetComponentsInChildren<Toggle>().Where(t => t.isOn && t.transform.parent == transform).ToList();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        private float _value, _minValue, _maxValue = 1f;

        public float minValue { get { return _minValue; } set { _minValue = value; this.value = _value; } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; this.value = _value; } }

        public virtual float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, _minValue, _maxValue);
                if (v == _value)
                    return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        public ScrollEvent onValueChanged = new ScrollEvent();
        private float _value;

        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, 0f, 1f);
                if (v == _value)
                    return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        /// <summary>
        /// Setting text fires no event here, while Unity's InputField raises onValueChanged.
        /// </summary>
        public string text { get; set; } = string.Empty;
    }
}
