// Stand-in for TextMeshPro: texts, dropdown and input field hold their values; nothing is drawn.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
    public class TextMeshProUGUI : TMP_Text { }
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : MonoBehaviour
    {
        public class DropdownEvent : UnityEvent<int> { }
        int current;
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();
        public int value
        {
            get => current;
            // Nothing clamps the value to the option range here, unlike TMP_Dropdown, which clamps
            // it.
            set { if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
