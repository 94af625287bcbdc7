// Stand-in for UnityEngine.UI (Button, Slider, Image) and the UnityEngine.UIElements namespace
// (imported by a script, nothing in it used).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float> { }
        float current;
        public SliderEvent onValueChanged { get; } = new SliderEvent();
        public float maxValue { get; set; } = 1f;
        public float value
        {
            get => current;
            // Clamps to 0 and maxValue; Unity's Slider clamps to its settable minValue, which this
            // stub lacks.
            set { value = System.Math.Clamp(value, 0f, maxValue); if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }
}

namespace UnityEngine.UIElements
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public enum Position { Relative, Absolute }
}
