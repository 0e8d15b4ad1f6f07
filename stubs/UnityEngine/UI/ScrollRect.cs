// Stand-in for UnityEngine.UI.ScrollRect (Unity engine is not here): real normalized position from content and viewport rects, drag moves content, onValueChanged on change.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] UnityEvent<Vector2> m_OnValueChanged = new UnityEvent<Vector2>();
        bool m_HasPrev;
        Vector2 m_PrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public UnityEvent<Vector2> onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null)
                return;
            Vector2 p = m_Content.anchoredPosition;
            if (m_Horizontal)
                p.x += eventData.delta.x;
            if (m_Vertical)
                p.y += eventData.delta.y;
            m_Content.anchoredPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        internal override void EngineUpdate()
        {
            if (m_Content == null)
                return;
            Vector2 p = normalizedPosition;
            if (m_HasPrev && p == m_PrevPosition)
                return;
            m_HasPrev = true;
            m_PrevPosition = p;
            m_OnValueChanged.Invoke(p);
        }

        // Bounds of the view and of the content along one axis, in the viewport's space.
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            RectTransform view = m_Viewport != null ? m_Viewport : transform as RectTransform;
            Rect v = view.rect;
            Rect c = m_Content.rect;
            Vector3 a = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.x, c.y, 0f)));
            Vector3 b = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.x + c.width, c.y + c.height, 0f)));
            viewMin = axis == 0 ? v.x : v.y;
            viewSize = axis == 0 ? v.width : v.height;
            contentMin = axis == 0 ? Mathf.Min(a.x, b.x) : Mathf.Min(a.y, b.y);
            contentSize = axis == 0 ? Mathf.Abs(b.x - a.x) : Mathf.Abs(b.y - a.y);
        }

        float GetNormalized(int axis)
        {
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalized(float value, int axis)
        {
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            if (Mathf.Abs(delta) <= 0.01f)
                return;
            Vector3 p = m_Content.localPosition;
            if (axis == 0)
                p.x += delta;
            else
                p.y += delta;
            m_Content.localPosition = p;
        }
    }
}
