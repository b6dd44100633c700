// Stands in for the controls of UnityEngine.UI (Selectable, Button, ScrollRect).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        internal bool m_Interactable = true;
        internal Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public Image image
        {
            get
            {
                if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
                return m_TargetGraphic as Image;
            }
            set { m_TargetGraphic = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, unlike Unity's Button, which reacts only to the left
            // button.
            if (interactable && isActiveAndEnabled) m_OnClick.Invoke();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        internal RectTransform m_Content;
        [NonSerialized] internal Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        // Unset, it is the first child of Viewport, as the editor's Scroll View wires it.
        public RectTransform content
        {
            get
            {
                var viewport = transform.Find("Viewport");
                if (m_Content == null && viewport != null && viewport.childCount > 0) m_Content = viewport.GetChild(0) as RectTransform;
                return m_Content;
            }
            set { m_Content = value; }
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        // The content follows the pointer: the child of content dragged onto comes to the viewport's left edge (children laid side by side).
        public virtual void OnDrag(PointerEventData eventData)
        {
            // Unlike Unity's ScrollRect, which moves content by the drag delta, the content jumps
            // so a child snaps to the edge.
            var target = eventData.pointerCurrentRaycast.gameObject;
            var page = target == null ? null : target.transform;
            while (page != null && page.parent != content) page = page.parent;
            if (page == null) return;
            float x = 0;
            for (int i = 0; i < page.GetSiblingIndex(); i++) x += ((RectTransform)content.GetChild(i)).sizeDelta.x;
            content.anchoredPosition = new Vector2(-x, content.anchoredPosition.y);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
        /// <summary>
        /// Setting these only stores the value, unlike Unity, where it moves the content.
        /// </summary>
        public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; } }
        public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { m_NormalizedPosition.x = value; } }
        public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { m_NormalizedPosition.y = value; } }
    }
}
