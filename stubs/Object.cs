// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// only the members the game calls, with Unity's semantics (destroyed objects equal null, Instantiate copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object {
        static int lastId;
        internal int id = ++lastId;
        internal bool destroyed, destroyPending;
        string ownName = "";

        public virtual string name { get { return ownName; } set { ownName = value; } }
        public int GetInstanceID() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object _other) { return _other is Object o ? this == o : (_other == null && destroyed); }

        static bool IsNull(Object _o) { return ReferenceEquals(_o, null) || _o.destroyed; }
        public static bool operator ==(Object _a, Object _b) {
            bool an = IsNull(_a), bn = IsNull(_b);
            if (an || bn) return an && bn;
            return ReferenceEquals(_a, _b);
        }
        public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
        public static implicit operator bool(Object _o) { return !IsNull(_o); }

        public static void Destroy(Object _obj) { Destroy(_obj, 0); }
        public static void Destroy(Object _obj, float _t) {
            if (IsNull(_obj)) return;
            PlayerLoop.ScheduleDestroy(_obj, Time.time + _t);
        }

        /// <summary>
        /// A child object makes its whole root hierarchy survive scene loads in this stub. Unity
        /// accepts only root GameObjects and components on them, and warns instead for a child.
        /// </summary>
        public static void DontDestroyOnLoad(Object _obj) {
            GameObject go = _obj as GameObject ?? (_obj as Component)?.gameObject;
            if (go == null) return;
            go.transform.root.gameObject.MoveToScene(SceneManager.DontDestroyScene);
        }


        public static T Instantiate<T>(T _original) where T : Object { return (T)Instantiate((Object)_original, null, false); }
        public static T Instantiate<T>(T _original, Transform _parent) where T : Object { return (T)Instantiate((Object)_original, _parent, false); }
        public static T Instantiate<T>(T _original, Transform _parent, bool _worldStays) where T : Object { return (T)Instantiate((Object)_original, _parent, _worldStays); }
        public static T Instantiate<T>(T _original, Vector3 _pos, Quaternion _rot) where T : Object { return Instantiate(_original, _pos, _rot, null); }
        public static T Instantiate<T>(T _original, Vector3 _pos, Quaternion _rot, Transform _parent) where T : Object {
            T copy = (T)Instantiate((Object)_original, _parent, false, true, _pos, _rot);
            return copy;
        }
        public static Object Instantiate(Object _original) { return Instantiate(_original, null, false); }
        public static Object Instantiate(Object _original, Transform _parent, bool _worldStays) {
            return Instantiate(_original, _parent, _worldStays, false, Vector3.zero, Quaternion.identity);
        }

        static Object Instantiate(Object _original, Transform _parent, bool _worldStays, bool _place, Vector3 _pos, Quaternion _rot) {
            if (IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (_original is Texture2D tex) return tex.Duplicate();
            // An original that is neither a GameObject, a Component nor a Texture2D, such as a
            // ScriptableObject, fails with an InvalidCastException in this stub. Unity copies any
            // Object.
            GameObject src = _original as GameObject ?? ((Component)_original).gameObject;
            GameObject copy = Cloner.Clone(src, _parent, _worldStays);
            copy.name = src.name + "(Clone)";
            if (_place) { copy.transform.position = _pos; copy.transform.rotation = _rot.w == 0 && _rot.x == 0 && _rot.y == 0 && _rot.z == 0 ? Quaternion.identity : _rot; }
            copy.Awaken();
            if (_original is GameObject) return copy;
            int index = src.components.IndexOf((Component)_original);
            return copy.components[index];
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string _t) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData ownScene;
        internal bool activeSelfFlag = true;
        Transform tr;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return ActiveChain && tr.root.gameObject.ownScene != null; } }
        internal bool ActiveChain { get { return !destroyed && activeSelfFlag && (tr.parent == null || tr.parent.gameObject.ActiveChain); } }
        public Scene scene { get { return new Scene(tr.root.gameObject.ownScene); } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string _name, params Type[] _components) {
            name = _name;
            Type trType = Array.Find(_components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            tr = (Transform)Activator.CreateInstance(trType);
            Attach(tr);
            ownScene = PlayerLoop.SceneForNew();
            if (ownScene != null) ownScene.roots.Add(this);
            foreach (Type t in _components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        internal void Attach(Component _c) { _c.go = this; components.Add(_c); }
        internal void MoveToScene(SceneData _scene) {
            if (ownScene != null) ownScene.roots.Remove(this);
            ownScene = _scene;
            if (_scene != null && !_scene.roots.Contains(this)) _scene.roots.Add(this);
        }

        public bool CompareTag(string _tag) { return tag == _tag; }

        public void SetActive(bool _value) {
            if (activeSelfFlag == _value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = _value;
            bool now = activeInHierarchy;
            if (was != now) PlayerLoop.ActivationChanged(this, now);
        }

        // Awake and OnEnable of a new object, as Unity does on instantiation or scene load
        internal void Awaken() { if (activeInHierarchy) PlayerLoop.ActivationChanged(this, true); }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// <summary>
        /// The new component is only constructed and attached. Attributes on its type, such as
        /// [RequireComponent], are not looked at, so no other components are added. Unity adds the
        /// components that attribute asks for.
        /// </summary>
        public Component AddComponent(Type _type) {
            Component c = (Component)Activator.CreateInstance(_type);
            Attach(c);
            if (activeInHierarchy && !PlayerLoop.Deferred(this)) PlayerLoop.Enter(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type _type) {
            foreach (Component c in components) if (!c.destroyed && _type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string _type) {
            foreach (Component c in components) if (!c.destroyed && c.GetType().Name == _type) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> list = new List<T>(); Collect(list, false, true); return list.ToArray(); }
        public T GetComponentInChildren<T>(bool _includeInactive = false) {
            List<T> list = new List<T>(); Collect(list, true, _includeInactive); return list.Count > 0 ? list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool _includeInactive = false) {
            List<T> list = new List<T>(); Collect(list, true, _includeInactive); return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _result) { _result.Clear(); Collect(_result, true, _includeInactive); }
        public void GetComponentsInChildren<T>(List<T> _result) { GetComponentsInChildren(false, _result); }
        public T GetComponentInParent<T>() {
            for (Transform t = tr; t != null; t = t.parent) {
                if (!t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null && !(c is Object o && o.destroyed)) return c;
            }
            return default(T);
        }
        internal void Collect<T>(List<T> _list, bool _children, bool _inactive) {
            if (!_inactive && !ActiveChain) return;
            foreach (Component c in components) if (!c.destroyed && c is T t) _list.Add(t);
            if (_children) foreach (Transform child in tr.children.ToArray()) child.gameObject.Collect(_list, true, _inactive);
        }

        public void SendMessage(string _method) { SendMessage(_method, null, SendMessageOptions.RequireReceiver, false); }
        public void SendMessage(string _method, object _value) { SendMessage(_method, _value, SendMessageOptions.RequireReceiver, true); }
        public void SendMessage(string _method, SendMessageOptions _options) { SendMessage(_method, null, _options, false); }
        public void SendMessage(string _method, object _value, SendMessageOptions _options) { SendMessage(_method, _value, _options, true); }
        void SendMessage(string _method, object _value, SendMessageOptions _options, bool _hasValue) {
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                received |= PlayerLoop.CallByName(c, _method, _value, _hasValue);
            }
            if (!received && _options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + _method + " has no receiver!");
        }

        public static GameObject Find(string _name) {
            foreach (GameObject go in PlayerLoop.AllObjects()) {
                if (!go.activeInHierarchy) continue;
                // A name with a slash has any leading slash dropped and is matched against the end
                // of the object's path. Its first part therefore need not be a root. In Unity, a
                // leading slash requires the path to start at a root object.
                if (_name.Contains("/") ? go.transform.Path().EndsWith(_name.TrimStart('/')) : go.name == _name) return go;
            }
            return null;
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string _tag) { return go.tag == _tag; }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type _type) { return go.GetComponent(_type); }
        public Component GetComponent(string _type) { return go.GetComponent(_type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool _includeInactive = false) { return go.GetComponentInChildren<T>(_includeInactive); }
        public T[] GetComponentsInChildren<T>(bool _includeInactive = false) { return go.GetComponentsInChildren<T>(_includeInactive); }
        public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _result) { go.GetComponentsInChildren(_includeInactive, _result); }
        public void GetComponentsInChildren<T>(List<T> _result) { go.GetComponentsInChildren(false, _result); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string _method) { go.SendMessage(_method); }
        public void SendMessage(string _method, object _value) { go.SendMessage(_method, _value); }
        public void SendMessage(string _method, SendMessageOptions _options) { go.SendMessage(_method, _options); }
        public void SendMessage(string _method, object _value, SendMessageOptions _options) { go.SendMessage(_method, _value, _options); }
    }

    public class Behaviour : Component {
        bool enabledFlag = true;
        public bool enabled {
            get { return enabledFlag; }
            set {
                if (enabledFlag == value) return;
                enabledFlag = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy && mb.awoken) {
                    if (value) PlayerLoop.Enable(mb); else PlayerLoop.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled { get { return enabledFlag && go.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started, enabledCalled;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public static void print(object _message) { Debug.Log(_message); }

        public Coroutine StartCoroutine(IEnumerator _routine) { return PlayerLoop.StartRoutine(this, _routine); }
        /// <summary>
        /// Only a parameterless method is looked up. An unknown name ends in a
        /// NullReferenceException from Invoke in this stub. Unity logs an error that the coroutine
        /// couldn't be started.
        /// </summary>
        public Coroutine StartCoroutine(string _method) { return StartCoroutine((IEnumerator)PlayerLoop.Method(this, _method, 0).Invoke(this, null)); }
        public void StopCoroutine(Coroutine _routine) { if (_routine != null) _routine.stopped = true; }
        public void StopCoroutine(IEnumerator _routine) { foreach (Coroutine c in routines) if (c.Contains(_routine)) c.stopped = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in routines) c.stopped = true; }

        public void Invoke(string _method, float _time) { PlayerLoop.AddInvoke(this, _method, _time, -1); }
        public void InvokeRepeating(string _method, float _time, float _repeat) { PlayerLoop.AddInvoke(this, _method, _time, _repeat); }
        public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string _method) { PlayerLoop.CancelInvoke(this, _method); }
    }

    // Copies a hierarchy as Unity's Instantiate does
    static class Cloner {
        public static GameObject Clone(GameObject _src, Transform _parent, bool _worldStays) {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            using (PlayerLoop.Defer()) {
                copy = CopyTree(_src, map);
                if (_parent != null) copy.transform.SetParent(_parent, _worldStays);
                foreach (KeyValuePair<Object, Object> pair in map) if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
            }
            return copy;
        }

        static GameObject CopyTree(GameObject _src, Dictionary<Object, Object> _map) {
            GameObject go = new GameObject(_src.name, _src.transform.GetType());
            go.tag = _src.tag; go.activeSelfFlag = _src.activeSelfFlag;
            _map[_src] = go;
            Transform st = _src.transform;
            _map[st] = go.transform;
            go.transform.CopyLocal(st);
            foreach (Component c in _src.components) {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(n);
                _map[c] = n;
            }
            foreach (Transform child in st.children) {
                GameObject cc = CopyTree(child.gameObject, _map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(Component _src, Component _dst, Dictionary<Object, Object> _map) {
            for (Type t = _src.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (t.Assembly == typeof(Object).Assembly) { // the stand-in's own state
                        if (t == typeof(MonoBehaviour) || t == typeof(Transform)) continue;
                    }
                    else if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsNotSerialized || !Serializable(f.FieldType)) continue;
                    f.SetValue(_dst, CopyValue(f.GetValue(_src), _map));
                }
            }
        }

        // what Unity serializes: objects, primitives, strings, enums, structs, [Serializable] classes, their arrays and lists
        static bool Serializable(Type _t) {
            if (_t.IsArray) return Serializable(_t.GetElementType());
            if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(_t.GetGenericArguments()[0]);
            if (typeof(Object).IsAssignableFrom(_t) || _t.IsPrimitive || _t.IsEnum || _t == typeof(string)) return true;
            if (typeof(Delegate).IsAssignableFrom(_t) || _t.IsInterface || _t.IsGenericType) return false;
            return _t.IsValueType || _t.IsSerializable;
        }

        static object CopyValue(object _v, Dictionary<Object, Object> _map) {
            if (_v == null) return null;
            if (_v is Object o) return _map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (_v is Array arr) {
                Array n = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) n.SetValue(CopyValue(arr.GetValue(i), _map), i);
                return n;
            }
            if (_v is Events.UnityEventBase ev) return ev.Copy(x => x is Object xo && _map.TryGetValue(xo, out Object m) ? m : x);
            Type t = _v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)_v) n.Add(CopyValue(e, _map));
                return n;
            }
            if (t.IsClass && t.IsSerializable && t.Assembly != typeof(object).Assembly) { // a [Serializable] class: copied too
                object c = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) f.SetValue(c, CopyValue(f.GetValue(_v), _map));
                return c;
            }
            return _v;
        }
    }
}
