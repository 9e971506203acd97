// Stand-in for Unity's Camera, Input (set by the host), 2D colliders, Physics2D and the OnMouse messages that Unity
// sends to the behaviours of the topmost 2D collider under the pointer.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum KeyCode {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPlus, KeypadMinus, KeypadEnter,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public class Camera : Behaviour {
        public float orthographicSize { get; set; } = 3.84f;
        public float depth { get; set; }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public RenderTexture targetTexture { get; set; }

        public static Camera main {
            get { foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; }
        }
        public static Camera[] allCameras {
            get {
                List<Camera> list = new List<Camera>();
                foreach (GameObject go in PlayerLoop.AllObjects())
                    if (go.activeInHierarchy) foreach (Camera c in go.GetComponents<Camera>()) if (c.enabled) list.Add(c);
                List<Camera> sorted = new List<Camera>(list);
                sorted.Sort((a, b) => a.depth != b.depth ? a.depth.CompareTo(b.depth) : list.IndexOf(a).CompareTo(list.IndexOf(b)));
                return sorted.ToArray();
            }
        }

        /// <summary>
        /// This is fixed at 100 pixels a unit for a size of 3.84, whatever Screen.height is. In
        /// Unity an orthographic camera fits 2 * orthographicSize units to the screen's height.
        /// Camera rotation is ignored here too.
        /// </summary>
        float Units { get { return 100 * 3.84f / orthographicSize; } } // screen pixels a world unit
        public Vector3 ScreenToWorldPoint(Vector3 _p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (_p.x - Screen.width / 2f) / Units, c.y + (_p.y - Screen.height / 2f) / Units, c.z + _p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 _p) {
            Vector3 c = transform.position;
            return new Vector3((_p.x - c.x) * Units + Screen.width / 2f, (_p.y - c.y) * Units + Screen.height / 2f, _p.z - c.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 _p) { return ScreenToWorldPoint(new Vector3(_p.x * Screen.width, _p.y * Screen.height, _p.z)); }
        public void Render() { } // the renderer is not rebuilt
    }

    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        static float scroll;
        static Collider2D hover, pressed;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int _b) { return buttons[_b]; }
        public static bool GetMouseButtonDown(int _b) { return buttonsDown[_b]; }
        public static bool GetMouseButtonUp(int _b) { return buttonsUp[_b]; }
        public static bool GetKey(KeyCode _k) { return held.Contains(_k); }
        public static bool GetKeyDown(KeyCode _k) { return down.Contains(_k); }
        /// <summary>
        /// Every other axis gives 0 in this stub, unlike Unity, which reads the axes set up for the
        /// project.
        /// </summary>
        public static float GetAxis(string _axis) { return _axis == "Mouse ScrollWheel" ? scroll : 0; }

        #region The host's side

        /// <summary>Moves the pointer to a screen point for the next frame.</summary>
        public static void SetMouse(Vector3 _screen) { mousePosition = _screen; }
        /// <summary>Presses or releases mouse button B at the next frame.</summary>
        public static void SetButton(int _b, bool _pressed) {
            if (buttons[_b] == _pressed) return;
            buttons[_b] = _pressed;
            if (_pressed) buttonsDown[_b] = true; else buttonsUp[_b] = true;
        }
        /// <summary>Holds the keys for the next frame.</summary>
        public static void SetKeys(IEnumerable<KeyCode> _keys) {
            // A key goes into both sets in each frame it is given, so GetKeyDown stays true while
            // the key is held. In Unity it is true only in the frame the key goes down.
            foreach (KeyCode k in _keys) { held.Add(k); down.Add(k); }
        }
        public static void SetScroll(float _d) { scroll = _d; }

        // the world point under the pointer, by the scene's camera
        public static Vector3 WorldMouse() {
            Camera cam = Camera.main ?? (Camera.allCameras.Length > 0 ? Camera.allCameras[0] : null);
            if (cam != null) return cam.ScreenToWorldPoint(mousePosition);
            return new Vector3((mousePosition.x - Screen.width / 2f) / 100, (mousePosition.y - Screen.height / 2f) / 100, 0);
        }

        internal static void Dispatch() {
            Vector3 w = WorldMouse();
            Collider2D top = null;
            foreach (Collider2D c in Physics2D.Under(w)) if (top == null || Above(c, top)) top = c;
            if (top != hover) {
                if (hover != null) Send(hover, "OnMouseExit");
                hover = top;
                if (hover != null) Send(hover, "OnMouseEnter");
            }
            else if (hover != null) Send(hover, "OnMouseOver");
            if (buttonsDown[0] && hover != null) { pressed = hover; Send(pressed, "OnMouseDown"); }
            if (buttons[0] && !buttonsDown[0] && pressed != null) Send(pressed, "OnMouseDrag");
            if (buttonsUp[0] && pressed != null) {
                Collider2D p = pressed; pressed = null;
                Send(p, "OnMouseUp");
            }
            EventSystems.EventSystem.DispatchPointer(buttonsDown[0], buttonsUp[0]);
        }

        // nearer the camera (lower z) first, then the higher sorting order, then the later in the hierarchy
        static bool Above(Collider2D _a, Collider2D _b) {
            float za = _a.transform.position.z, zb = _b.transform.position.z;
            if (za != zb) return za < zb;
            Renderer ra = _a.GetComponent<Renderer>(), rb = _b.GetComponent<Renderer>();
            int oa = ra == null ? 0 : ra.sortingOrder, ob = rb == null ? 0 : rb.sortingOrder;
            return oa >= ob;
        }

        static void Send(Collider2D _c, string _message) {
            if (_c == null || !_c.gameObject.activeInHierarchy) return;
            _c.gameObject.SendMessage(_message, SendMessageOptions.DontRequireReceiver);
        }

        internal static void EndFrame() {
            down.Clear(); held.Clear();
            Array.Clear(buttonsDown, 0, 3); Array.Clear(buttonsUp, 0, 3);
            scroll = 0;
        }

        internal static void Clear() {
            EndFrame(); Array.Clear(buttons, 0, 3);
            hover = pressed = null; mousePosition = Vector3.zero;
        }

        #endregion
    }

    #region 2D physics

    public class Collider2D : Behaviour {
        public Vector2 offset { get; set; }
        internal virtual bool Contains(Vector2 _p) { return false; }
        internal virtual Bounds WorldBounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Bounds bounds { get { return WorldBounds; } }

        /// <summary>
        /// The filter is ignored here, unlike in Unity: every other enabled collider on an active
        /// object is tested, with no layer or depth check.
        /// </summary>
        public int OverlapCollider(ContactFilter2D _filter, List<Collider2D> _results) {
            _results.Clear();
            foreach (Collider2D c in Physics2D.All()) if (c != this && Overlaps(c)) _results.Add(c);
            return _results.Count;
        }
        public int OverlapCollider(ContactFilter2D _filter, Collider2D[] _results) {
            List<Collider2D> list = new List<Collider2D>();
            OverlapCollider(_filter, list);
            // an array of a subclass (BoxCollider2D[]) gets only the colliders it can hold (Unity would store the rest unchecked)
            list.RemoveAll(c => !_results.GetType().GetElementType().IsInstanceOfType(c));
            int n = Math.Min(list.Count, _results.Length);
            list.CopyTo(0, _results, 0, n);
            return n;
        }
        internal virtual bool Overlaps(Collider2D _other) {
            Bounds a = WorldBounds, b = _other.WorldBounds;
            if (_other is CircleCollider2D circle) return circle.Overlaps(this);
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }
    }

    public class BoxCollider2D : Collider2D {
        Vector2 ownSize; bool sizeSet;
        public Vector2 size {
            get {
                if (sizeSet) return ownSize;
                SpriteRenderer sr = GetComponent<SpriteRenderer>();
                return sr != null && sr.sprite != null ? (Vector2)sr.sprite.bounds.size : Vector2.one;
            }
            set { ownSize = value; sizeSet = true; }
        }
        internal override Bounds WorldBounds {
            get {
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0);
                return new Bounds(c, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0));
            }
        }
        internal override bool Contains(Vector2 _p) {
            Bounds b = WorldBounds;
            return _p.x >= b.min.x && _p.x <= b.max.x && _p.y >= b.min.y && _p.y <= b.max.y;
        }
    }

    public class CircleCollider2D : Collider2D {
        public float radius { get; set; } = 0.5f;
        float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
        Vector2 Center { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
        internal override Bounds WorldBounds { get { float r = WorldRadius; return new Bounds(Center, new Vector3(2 * r, 2 * r, 0)); } }
        internal override bool Contains(Vector2 _p) { return (_p - Center).sqrMagnitude <= WorldRadius * WorldRadius; }
        internal override bool Overlaps(Collider2D _other) {
            Bounds b = _other.WorldBounds;
            Vector2 c = Center;
            if (_other is CircleCollider2D o) return (o.Center - c).magnitude < o.WorldRadius + WorldRadius;
            float x = Mathf.Clamp(c.x, b.min.x, b.max.x), y = Mathf.Clamp(c.y, b.min.y, b.max.y);
            return (new Vector2(x, y) - c).sqrMagnitude < WorldRadius * WorldRadius;
        }
    }


    public struct ContactFilter2D {
        public bool useDepth;
        public float maxDepth;
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D _hit) { return _hit.collider != null; }
    }

    public static class Physics2D {
        internal static List<Collider2D> All() {
            List<Collider2D> list = new List<Collider2D>();
            foreach (GameObject go in PlayerLoop.AllObjects())
                if (go.activeInHierarchy) foreach (Collider2D c in go.GetComponents<Collider2D>()) if (c.enabled) list.Add(c);
            return list;
        }
        internal static List<Collider2D> Under(Vector2 _p) { return All().FindAll(c => c.Contains(_p)); }

        // a zero direction tests the point, as the game uses it
        public static RaycastHit2D[] RaycastAll(Vector2 _origin, Vector2 _direction, float _distance = float.PositiveInfinity) {
            // Direction and distance are ignored for every call, not only for a zero direction.
            // The hits are the colliders that contain the origin, each with the origin as its
            // point, unlike Unity, which casts along the ray.
            return Under(_origin).ConvertAll(c => new RaycastHit2D { collider = c, point = _origin }).ToArray();
        }
    }

    #endregion
}
