// Stand-in for the Unity engine's UI: UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events.
// The event system hit-tests the UI rectangles and gives the pointer events to their handlers, as
// Unity's does; nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> runtime = new List<Delegate>();
        protected List<Delegate> persistent = new List<Delegate>();

        /// <summary>Listeners added while a scene is built are the inspector's (persistent) ones.</summary>
        protected void Add(Delegate call) { (Engine.building ? persistent : runtime).Add(call); }

        protected IEnumerable<Delegate> Listeners { get { return persistent.Concat(runtime).ToList(); } }

        internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.runtime = new List<Delegate>();
            copy.persistent = persistent.Select(d => d.Target is Object o && map.TryGetValue(o, out var mapped)
                ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners) call();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public abstract class AbstractEventData { }

    public class BaseEventData : AbstractEventData { }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem fallback;
        GameObject hovered;

        public static EventSystem current
        {
            // When no EventSystem exists this creates one on a new object; Unity returns null
            // instead.
            get { return Engine.FindAll<EventSystem>().FirstOrDefault() ?? fallback ?? (fallback = new GameObject("EventSystem").AddComponent<EventSystem>()); }
            // Ignores the value; in Unity setting it changes the current event system.
            set { }
        }

        /// <summary>The UI objects whose rectangle holds the point, front (last drawn) first; hidden groups are skipped.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            var corners = new Vector3[4];
            foreach (var rect in Engine.FindAll<RectTransform>().Reverse())
            {
                if (rect.GetComponent<UI.Graphic>() == null || !Blocks(rect.gameObject)) continue;
                rect.GetWorldCorners(corners);
                var p = eventData.position;
                if (p.x > corners[0].x && p.x < corners[2].x && p.y > corners[0].y && p.y < corners[2].y)
                {
                    raycastResults.Add(new RaycastResult { gameObject = rect.gameObject });
                }
            }
        }

        /// <summary>True when no CanvasGroup over the object stops the pointer.</summary>
        public static bool Blocks(GameObject go)
        {
            return go.activeInHierarchy && go.GetComponentsInParents<CanvasGroup>().All(c => c.blocksRaycasts);
        }

        /// <summary>The pointer over a UI object: exit from the last one, enter this one.</summary>
        public void Hover(GameObject target)
        {
            if (hovered == target) return;
            if (hovered) Execute<IPointerExitHandler>(hovered, h => h.OnPointerExit(new PointerEventData(this)));
            hovered = target;
            if (target) Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(new PointerEventData(this)));
        }

        /// <summary>The pointer goes down on a UI object (after entering it), as the first half of a click.</summary>
        public bool Down(GameObject target)
        {
            if (!Blocks(target)) return false;
            Hover(target);
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(Data(target)));
            return true;
        }

        /// <summary>The pointer goes up on the object it went down on: up, then click.</summary>
        public void Up(GameObject target)
        {
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(Data(target)));
            if (Blocks(target)) Execute<IPointerClickHandler>(target, h => h.OnPointerClick(Data(target)));
        }

        PointerEventData Data(GameObject target)
        {
            return new PointerEventData(this) { position = target.transform.position };
        }

        static void Execute<T>(GameObject target, Action<T> call)
        {
            for (var t = target.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>();
                if (handlers.Length == 0) continue;
                foreach (var handler in handlers)
                {
                    try { call(handler); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }
    }
}

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }

    public static class RectTransformUtility
    {
        /// <summary>The point on the rectangle's plane under a screen point (the cameras are identities).</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // Always returns true here; Unity returns false when the screen ray misses the
            // rectangle's plane.
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; } = new Material();

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
        }

        /// <summary>
        /// Sets the alpha of color at once and ignores the duration and time scale; Unity fades the
        /// canvas renderer's alpha over the duration and leaves color unchanged.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            color = new Color(color.r, color.g, color.b, alpha);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public FontStyle fontStyle { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable { get; set; } = true;

        /// <summary>Interactable, and no CanvasGroup over it says otherwise.</summary>
        protected bool IsInteractable()
        {
            return interactable && gameObject.GetComponentsInParents<CanvasGroup>().All(c => c.interactable);
        }

        /// <summary>
        /// The pointer handlers here do nothing; in Unity they drive the selectable's visual
        /// transition states.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        /// <summary>
        /// Empty here; Unity makes this the event system's selected object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEngine.Events.UnityEvent<string> { }

        string _text = "";

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value) return;
                _text = value ?? "";
                var shown = GetComponentInChildren<Text>();
                if (shown != null) shown.text = _text;
                onValueChanged.Invoke(_text);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public float horizontalNormalizedPosition { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get; set; }
    }
}
