// Stands in for UnityEngine.UI.ScrollRect, GridLayoutGroup and Outline: ScrollRect moves its content on drag, the grid places its children.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_Elasticity = 0.1f;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }

        // As Unity: how far the view's lower edge lies past the content's, across the part of the content that lies outside
        // the view (the ScrollRect's own rect); 0..1 while the content covers the view. Both rects are centred on their objects.
        public Vector2 normalizedPosition
        {
            get
            {
                if (m_Content == null) return Vector2.zero;
                Vector2 hidden = HiddenSize(), p = m_Content.anchoredPosition;
                Rect c = m_Content.rect, v = ViewRect();
                return new Vector2(Normalized(v.x - p.x - c.x, hidden.x), Normalized(v.y - p.y - c.y, hidden.y));
            }
            set
            {
                if (m_Content == null) return;
                Vector2 hidden = HiddenSize();
                Rect c = m_Content.rect, v = ViewRect();
                m_Content.anchoredPosition = new Vector2(v.x - c.x - value.x * Mathf.Max(0f, hidden.x), v.y - c.y - value.y * Mathf.Max(0f, hidden.y));
            }
        }

        // A content no larger than the view reads 0 or 1, by which side of it the view's edge lies.
        static float Normalized(float past, float hidden)
        {
            return hidden > 0 ? past / hidden : past > 0 ? 1f : 0f;
        }

        Rect ViewRect()
        {
            RectTransform view = transform as RectTransform;
            return view != null ? view.rect : new Rect();
        }

        Vector2 HiddenSize()
        {
            Rect c = m_Content.rect, v = ViewRect();
            return new Vector2(c.width - v.width, c.height - v.height);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!enabled || m_Content == null) return;
            Vector3 p = m_Content.localPosition;
            if (m_Horizontal) p.x += eventData.delta.x;
            if (m_Vertical) p.y += eventData.delta.y;
            m_Content.localPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : MonoBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] Constraint m_Constraint;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        // Unity lays the active children out when the canvas rebuilds: here once a frame, in rows from the upper left.
        void LateUpdate()
        {
            Rect r = ((RectTransform)transform).rect;
            var cells = new List<Transform>();
            foreach (Transform c in transform) if (c.gameObject.activeSelf) cells.Add(c);
            Vector2 step = m_CellSize + m_Spacing;
            int cols = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
                : m_Constraint == Constraint.FixedRowCount ? (cells.Count + m_ConstraintCount - 1) / Mathf.Max(1, m_ConstraintCount)
                : Mathf.FloorToInt((r.width + m_Spacing.x) / step.x);
            cols = Mathf.Max(1, cols);
            for (int i = 0; i < cells.Count; i++)
                cells[i].localPosition = new Vector3(r.x + m_CellSize.x / 2 + i % cols * step.x, r.y + r.height - m_CellSize.y / 2 - i / cols * step.y, cells[i].localPosition.z);
        }
    }

    public class Outline : MonoBehaviour { }
}
