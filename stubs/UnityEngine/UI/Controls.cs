// Stands in for UnityEngine.UI.Button, Toggle, Slider and Scrollbar: their state and events; a click flips a Toggle.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class Toggle : MonoBehaviour, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool toggled;

        // Raises onValueChanged only when the value changes.
        public bool isOn
        {
            get { return toggled; }
            set
            {
                if (toggled == value)
                {
                    return;
                }
                toggled = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Unity flips a Toggle only on left clicks while interactable; this stub flips on any
        /// click.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            isOn = !isOn;
        }
    }

    public class Slider : MonoBehaviour
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        float current;

        // Raises onValueChanged only when the value changes.
        public float value
        {
            get { return current; }
            // Unity's Slider clamps to minValue and maxValue; this stub keeps any value.
            set
            {
                if (current == value)
                {
                    return;
                }
                current = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : MonoBehaviour
    {
        public float size;
    }
}
