// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): rect transforms in world
// units, graphics, buttons and input fields; the EventSystem hit-tests the pointer against active graphics' rects and
// sends the pointer handlers their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine {

    public class RectTransform : Transform {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// There are no anchors, so the rect's size is sizeDelta itself. In Unity, sizeDelta is
        /// added to the span between the anchors and equals the size only when the anchors meet.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
        internal bool ContainsWorld(Vector3 _p) { return rect.Contains((Vector2)InverseTransformPoint(_p)); }
    }

    public class Canvas : Behaviour {
    }

    public class CanvasGroup : Component {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
    }

    public struct CharacterInfo {
        public int advance { get; set; }
    }

    public class Font : Object {
        public int fontSize { get; set; } = 14;
        // a plain metric: every character advances by half the size
        public bool GetCharacterInfo(char _ch, out CharacterInfo _info, int _size) {
            _info = new CharacterInfo { advance = Mathf.CeilToInt((_size > 0 ? _size : fontSize) * 0.5f) };
            return true;
        }
    }
}

namespace UnityEngine.Events {
    public class UnityEventBase {
        internal readonly List<Delegate> listeners = new List<Delegate>();
        public void RemoveAllListeners() { listeners.Clear(); }
        // Instantiate's copy: a listener on an object of the copied hierarchy (a method of it, or a lambda that
        // captured it) calls the copy, as Unity's persistent calls do
        internal UnityEventBase Copy(Func<object, object> _map) {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate d in listeners)
                e.listeners.Add(d.Target == null ? d : Delegate.CreateDelegate(d.GetType(), Target(d.Target, _map), d.Method));
            return e;
        }
        static object Target(object _t, Func<object, object> _map) {
            Type t = _t.GetType();
            if (_t is Object || !t.IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false)) return _map(_t);
            object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                f.SetValue(c, _map(f.GetValue(_t)));
            return c;
        }
    }
    public class UnityEvent : UnityEventBase {
        public void AddListener(Action _call) { listeners.Add(_call); }
        public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
    }
    public class UnityEvent<T> : UnityEventBase {
        public void AddListener(Action<T> _call) { listeners.Add(_call); }
        public void Invoke(T _value) { foreach (Action<T> a in listeners.ToArray()) a(_value); }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Text : Graphic {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Font font { get; set; } = new Font();
        // the height the text needs: its lines at the font's metric, wrapped at the rect's width
        public float preferredHeight {
            get {
                float width = rectTransform == null ? float.MaxValue : rectTransform.rect.width;
                int lines = 0;
                foreach (string line in (text ?? "").Split('\n')) {
                    float w = line.Length * fontSize * 0.5f;
                    lines += Math.Max(1, (int)Math.Ceiling(w / Math.Max(1, width)));
                }
                return lines * fontSize * 1.15f;
            }
        }
    }

    public struct SpriteState {
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : Behaviour {
        public bool interactable { get; set; } = true;
        public SpriteState spriteState { get; set; }
        public virtual void Select() { EventSystem.selected = gameObject; }
        internal bool Usable() {
            if (!isActiveAndEnabled || !interactable) return false;
            // Every parent group counts here. In Unity, a group with ignoreParentGroups stops the
            // search, and this stub has no such property.
            foreach (CanvasGroup g in gameObject.GetComponentsInParentAll<CanvasGroup>()) if (!g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData _data) { if (Usable()) onClick.Invoke(); }
    }

    public class Slider : Selectable, IPointerDownHandler {
        public class SliderEvent : UnityEvent<float> { }
        float v;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float value {
            get { return v; }
            set { float n = Mathf.Clamp(value, minValue, maxValue); if (n == v) return; v = n; onValueChanged.Invoke(v); }
        }
        // a press sets the value at the pointer, from the left of the slider's rect to its right
        public void OnPointerDown(PointerEventData _data) {
            RectTransform rt = transform as RectTransform;
            if (!Usable() || rt == null) return;
            float x = rt.InverseTransformPoint(Input.WorldMouse()).x;
            // The whole rect serves as the track, and the value is set only on the press, with no
            // dragging. Unity's slider maps the pointer over its handle area and follows drags.
            value = Mathf.Lerp(minValue, maxValue, (x - rt.rect.xMin) / rt.rect.width);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler {
        public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(on); } }
        public void OnPointerClick(PointerEventData _data) { if (Usable()) isOn = !isOn; }
    }

    public class InputField : Selectable {
        public class OnChangeEvent : UnityEvent<string> { }
        string t = "";
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public OnChangeEvent onEndEdit { get; set; } = new OnChangeEvent();
        // as Unity: a new value sends onValueChanged; the placeholder shows while the text is empty
        public string text {
            get { return t; }
            set { string n = value ?? ""; if (n == t) return; t = n; if (textComponent != null) textComponent.text = n; if (placeholder != null) placeholder.enabled = n == ""; onValueChanged.Invoke(t); }
        }
        /// <summary>
        /// This only selects the field: no caret or typing follows, and onEndEdit is never sent.
        /// Unity's call starts editing and sends onEndEdit when editing ends.
        /// </summary>
        public void ActivateInputField() { Select(); }
    }
}

namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData _data); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData _data); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData _data); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData _data); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData _data); }

    // the scene's calls on pointer events: each entry's callback gets the events of its type
    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1 }
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }
        [Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
        public List<Entry> triggers = new List<Entry>();
        void Execute(EventTriggerType _id, BaseEventData _data) { foreach (Entry e in triggers) if (e.eventID == _id) e.callback.Invoke(_data); }
        public virtual void OnPointerEnter(PointerEventData _data) { Execute(EventTriggerType.PointerEnter, _data); }
        public virtual void OnPointerExit(PointerEventData _data) { Execute(EventTriggerType.PointerExit, _data); }
    }

    public class BaseEventData {
        public BaseEventData(EventSystem _system) { }
    }

    public class PointerEventData : BaseEventData {
        public Vector2 position { get; set; }
        public PointerEventData(EventSystem _system) : base(_system) { }
    }

    public struct RaycastResult {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        static GameObject hover, pressed;
        internal static GameObject selected;

        public static EventSystem current {
            get {
                systems.RemoveAll(s => s == null);
                for (int i = systems.Count - 1; i >= 0; i--) if (systems[i].gameObject.activeInHierarchy) return systems[i];
                return null;
            }
        }

        void Awake() { systems.Add(this); }

        // the active, raycast-target graphics under the pointer, the topmost (last drawn) first
        public void RaycastAll(PointerEventData _data, List<RaycastResult> _results) {
            _results.Clear();
            Vector3 w = Input.WorldMouse();
            List<GameObject> all = PlayerLoop.AllObjects();
            // Any active graphic counts, with no Canvas or GraphicRaycaster needed. The order is
            // the reverse of the object list, rather than Unity's canvas sort order and drawing
            // depth.
            for (int i = all.Count - 1; i >= 0; i--) {
                GameObject go = all[i];
                if (!go.activeInHierarchy) continue;
                Graphic g = go.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget || g.rectTransform == null) continue;
                if (g.rectTransform.ContainsWorld(w)) _results.Add(new RaycastResult { gameObject = go });
            }
        }

        public bool IsPointerOverGameObject() {
            List<RaycastResult> list = new List<RaycastResult>();
            RaycastAll(new PointerEventData(this), list);
            return list.Count > 0;
        }

        static T Handler<T>(GameObject _go) where T : class {
            for (Transform t = _go == null ? null : _go.transform; t != null; t = t.parent)
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T h && (!(c is Behaviour b) || b.enabled)) return h;
            return null;
        }
        static GameObject HandlerObject<T>(GameObject _go) where T : class { return (Handler<T>(_go) as Component)?.gameObject; }

        static void Each<T>(GameObject _go, Action<T> _call) where T : class {
            GameObject target = HandlerObject<T>(_go);
            if (target == null) return;
            foreach (Component c in target.GetComponents<Component>()) {
                if (!(c is T h) || (c is Behaviour b && !b.enabled)) continue;
                try { _call(h); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void DispatchPointer(bool _down, bool _up) {
            EventSystem es = current;
            if (es == null || !es.enabled) { hover = null; return; }
            PointerEventData data = new PointerEventData(es) { position = Input.mousePosition };
            List<RaycastResult> hits = new List<RaycastResult>();
            es.RaycastAll(data, hits);
            GameObject top = hits.Count > 0 ? hits[0].gameObject : null;
            // Exit and enter go only to the nearest object with a handler on each side. Unity
            // sends them to every object along the hierarchy, up to the parent shared by the old
            // and new targets.
            if (top != hover) {
                if (hover != null) Each<IPointerExitHandler>(hover, h => h.OnPointerExit(data));
                hover = top;
                if (hover != null) Each<IPointerEnterHandler>(hover, h => h.OnPointerEnter(data));
            }
            if (_down && top != null) {
                pressed = top;
                Each<IPointerDownHandler>(top, h => h.OnPointerDown(data));
            }
            if (_up && pressed != null) {
                GameObject p = pressed; pressed = null;
                Each<IPointerUpHandler>(p, h => h.OnPointerUp(data));
                if (HandlerObject<IPointerClickHandler>(p) == HandlerObject<IPointerClickHandler>(top))
                    Each<IPointerClickHandler>(p, h => h.OnPointerClick(data));
            }
        }

        /// <summary>The host's `press`: the pointer pressed and released on a button, as a click on it does.</summary>
        public static bool Press(Button _button) {
            if (_button == null || !_button.Usable()) return false;
            PointerEventData data = new PointerEventData(current) { position = Input.mousePosition };
            Each<IPointerDownHandler>(_button.gameObject, h => h.OnPointerDown(data));
            Each<IPointerUpHandler>(_button.gameObject, h => h.OnPointerUp(data));
            Each<IPointerClickHandler>(_button.gameObject, h => h.OnPointerClick(data));
            return true;
        }
    }
}

namespace UnityEngine {
    static class HierarchyExtensions {
        // the components of this object and all its parents, active or not
        internal static List<T> GetComponentsInParentAll<T>(this GameObject _go) {
            List<T> list = new List<T>();
            for (Transform t = _go.transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list;
        }
    }
}
