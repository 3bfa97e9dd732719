// Stand-in for Unity UI (UnityEngine.UI, .Events, .EventSystems): widgets keep their values; pointer events come from Engine.Click/Hold.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        [SerializeField] protected List<TAction> calls = new List<TAction>();

        public void AddListener(TAction call) => calls.Add(call);
        public void RemoveListener(TAction call) => calls.Remove(call);
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() => calls.ToList().ForEach(call => call());
    }

    public abstract class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => calls.ToList().ForEach(call => call(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }
    }

    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static readonly Material defaultMaterial = new Material();

        [SerializeField] Material m_Material;

        [field: SerializeField] public virtual Color color { get; set; } = Color.white;

        /// <summary>Unset, it is the shared default material.</summary>
        public virtual Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [field: SerializeField] public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
    }

    public class Selectable : UIBehaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// eventData is ignored here, while Unity's Button reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            // Toggle groups are ignored here; in Unity, turning on a grouped Toggle turns its
            // group's other toggles off.
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// There is no minValue, maxValue or onValueChanged here; Unity's Slider clamps to its own
        /// range and fires onValueChanged when the value changes.
        /// </summary>
        [SerializeField] float m_Value;

        /// <summary>Clamped to Unity's default range, 0 to 1.</summary>
        public virtual float value { get => m_Value; set => m_Value = Math.Clamp(value, 0, 1); }
    }

    public class InputField : Selectable
    {
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            [field: SerializeField] public string text { get; set; }
        }

        [SerializeField] int m_Value;

        [field: SerializeField] public List<OptionData> options { get; set; } = new List<OptionData>();
        [field: SerializeField] public Text captionText { get; set; }

        /// <summary>Setting it shows that option's text in captionText.</summary>
        public int value
        {
            get => m_Value;
            // No onValueChanged fires, unlike Unity's Dropdown; with no options the value becomes
            // 0 and the caption is left as it was.
            set
            {
                m_Value = Math.Max(0, Math.Min(value, options.Count - 1));
                if (captionText != null && m_Value < options.Count)
                    captionText.text = options[m_Value].text;
            }
        }
    }
}
