// Engine stand-in: the interactive UI controls. A click reaches a Button through OnPointerClick (as the
// event system would deliver it) and invokes onClick while the button is active and interactable.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IEventSystemHandler
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>
        /// The event data is ignored, so any button clicks; Unity reacts only to the left button
        /// and also heeds interactable flags of parent CanvasGroups.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) m_OnClick.Invoke();
        }
    }

    // Keeps its normalized position as set (the content is not moved) and reports each change to
    // onValueChanged.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IEventSystemHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_Position;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public float horizontalNormalizedPosition { get { return m_Position.x; } set { SetPosition(new Vector2(value, m_Position.y)); } }
        public float verticalNormalizedPosition { get { return m_Position.y; } set { SetPosition(new Vector2(m_Position.x, value)); } }

        private void SetPosition(Vector2 position)
        {
            if (position.Equals(m_Position)) return;
            m_Position = position;
            m_OnValueChanged.Invoke(position);
        }
    }

    public static class DefaultControls
    {
        public struct Resources
        {
        }

        /// <summary>
        /// No size is set, where Unity's DefaultControls makes the image 100 by 100.
        /// </summary>
        public static GameObject CreateImage(Resources resources)
        {
            var go = new GameObject("Image");
            go.AddComponent<Image>();
            return go;
        }
    }
}
