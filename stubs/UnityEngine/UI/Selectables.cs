// Stand-in for UnityEngine.UI selectables (Unity engine is not here): real interactable rule, Button clicks, Toggle, Slider and InputField values and events.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public Image image
        {
            get { return (m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Image>()) as Image; }
            set { m_TargetGraphic = value; }
        }

        // Interactable unless switched off here or by a CanvasGroup above.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && !g.interactable)
                        return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [SerializeField] UnityEvent m_OnClick = new UnityEvent();

        public UnityEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public void Press()
        {
            if (isActiveAndEnabled && IsInteractable())
                m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();

        public UnityEvent<bool> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();

        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; } }
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public virtual float value { get { return m_Value; } set { Set(value); } }
        public UnityEvent<float> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        // Clamped to [minValue, maxValue], rounded when wholeNumbers; onValueChanged fires only on a change.
        void Set(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
                v = (float)Math.Round(v);
            if (m_Value == v)
                return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] UnityEvent<string> m_OnValueChanged = new UnityEvent<string>();
        [SerializeField] UnityEvent<string> m_OnEndEdit = new UnityEvent<string>();

        public UnityEvent<string> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public UnityEvent<string> onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }
}
