// Stand-in for UnityEngine.UI's controls: Button.onClick is a real UnityEvent, the rest is data.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;

        // value stays within minValue..maxValue.
        public float minValue { get => m_MinValue; set { m_MinValue = value; m_Value = Mathf.Clamp(m_Value, m_MinValue, m_MaxValue); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; m_Value = Mathf.Clamp(m_Value, m_MinValue, m_MaxValue); } }
        /// <summary>
        /// Setting the value here tells no one, while Unity's Slider raises onValueChanged when the
        /// clamped value changes.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
    }

    public class InputField : Selectable
    {
    }
}
