// Stand-in for Unity's UI, EventSystems, SceneManagement and Events: components keep their state
// (text, colour, sprite, fill, listeners, options, scroll position); nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds UI state in plain fields for the host and tests to read or set, and nothing reacts to
    /// a change beyond what each member does itself.
    /// </summary>
    public class UnityEvent
    {
        readonly List<Action> mListeners = new List<Action>();
        public void AddListener(Action call) { mListeners.Add(call); }
        public void RemoveAllListeners() { mListeners.Clear(); }
        public void Invoke() { foreach (Action a in mListeners.ToArray()) a(); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 pressPosition;
        public Vector2 delta;
        /// <summary>
        /// The event system argument is ignored, unlike Unity, which keeps it on the event data.
        /// </summary>
        public PointerEventData(object eventSystem) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
        public int fontSize = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }

        [NonSerialized] ButtonClickedEvent mOnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return mOnClick; } set { mOnClick = value; } }

        // Host side: what a tap on the button does.
        public void Click()
        {
            if (interactable && isActiveAndEnabled && mOnClick != null) mOnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        public List<OptionData> options = new List<OptionData>();
        public int value;
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true;
        public bool vertical = true;
        public Vector2 velocity;
        Vector2 mDragStart;
        Vector2 mContentStart;

        RectTransform View { get { return viewport != null ? viewport : transform as RectTransform; } }

        public float horizontalNormalizedPosition
        {
            get
            {
                float range = content.rect.width - View.rect.width;
                return range <= 0f ? 0f : -content.anchoredPosition.x / range;
            }
            set
            {
                float range = Mathf.Max(0f, content.rect.width - View.rect.width);
                content.anchoredPosition = new Vector2(-value * range, content.anchoredPosition.y);
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            mDragStart = eventData.position;
            mContentStart = content.anchoredPosition;
            velocity = Vector2.zero;
        }

        /// <summary>
        /// Content follows the pointer with none of Unity's movement-type clamping or elastic pull.
        /// OnEndDrag does nothing, so no inertia follows a release.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 d = eventData.position - mDragStart;
            Vector2 p = new Vector2(horizontal ? mContentStart.x + d.x : mContentStart.x, vertical ? mContentStart.y + d.y : mContentStart.y);
            velocity = (p - content.anchoredPosition) / Mathf.Max(Time.deltaTime, 1f / 60f);
            content.anchoredPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth = -1f;
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public Vector2 spacing;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, so no layout is computed, while Unity recalculates the layout of the given
        /// root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
