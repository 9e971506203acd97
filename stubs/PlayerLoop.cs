// Stand-in for Unity's player loop: lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
// OnDestroy), coroutines, Invoke and delayed Destroy, run one frame at a time by the host (Host.Frame).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float _seconds) { seconds = _seconds; }
    }

    public class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped, finished, endOfFrame;
        internal float resumeAt;
        internal object waitFor;

        internal Coroutine(MonoBehaviour _owner, IEnumerator _routine) { owner = _owner; stack.Push(_routine); }
        internal bool Contains(IEnumerator _routine) { return stack.Contains(_routine); }

        internal bool Waiting {
            get {
                if (waitFor is Coroutine c) return !c.finished;
                if (waitFor is AsyncOperation a) return !a.isDone;
                return Time.time < resumeAt;
            }
        }

        // runs the routine to its next yield
        internal void Step() {
            waitFor = null; endOfFrame = false; resumeAt = 0;
            while (stack.Count > 0) {
                if (stopped || owner == null || !owner.gameObject.activeInHierarchy) { finished = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); finished = true; return; }
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                // Any other yielded value, including null, resumes the routine on the next frame's
                // pass. A yield Unity treats specially, such as WaitForFixedUpdate, therefore acts
                // here as a plain one-frame wait.
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                else if (y is WaitForEndOfFrame) endOfFrame = true;
                else if (y is Coroutine || y is AsyncOperation) waitFor = y;
                return;
            }
            finished = true;
        }
    }

    public static class PlayerLoop {
        class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int deferDepth;
        internal static bool AssetMode; // building a prefab: its objects belong to no scene
        internal static SceneData Loading;

        public static float FrameStep = 0.02f;

        class DeferScope : IDisposable { public void Dispose() { deferDepth--; } }
        internal static IDisposable Defer() { deferDepth++; return new DeferScope(); }
        internal static bool Deferred(GameObject _go) { return deferDepth > 0 || Loading != null; }

        internal static SceneData SceneForNew() {
            if (AssetMode) return null;
            if (Loading != null) return Loading;
            return SceneManager.ActiveData();
        }

        // every object of the loaded scenes, in hierarchy order
        public static List<GameObject> AllObjects() {
            List<GameObject> list = new List<GameObject>();
            foreach (SceneData s in SceneManager.AllData()) foreach (GameObject root in s.roots.ToArray()) Walk(root.transform, list);
            return list;
        }
        static void Walk(Transform _t, List<GameObject> _list) {
            if (_t.gameObject.destroyed) return;
            _list.Add(_t.gameObject);
            foreach (Transform c in _t.children.ToArray()) Walk(c, _list);
        }

        #region Messages

        internal static MethodInfo Method(object _target, string _name, int _args) {
            string key = _target.GetType().FullName + ":" + _name + ":" + _args;
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = _target.GetType(); t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == _name && (_args < 0 || mi.GetParameters().Length == _args)) { m = mi; break; }
            return methods[key] = m;
        }

        static void Call(MonoBehaviour _mb, string _name) {
            MethodInfo m = Method(_mb, _name, 0);
            if (m == null) return;
            object r = Invoke(m, _mb, null);
            if (r is IEnumerator e) StartRoutine(_mb, e);
        }

        static object Invoke(MethodInfo _m, object _target, object[] _args) {
            // as Unity: an exception in a script is logged and the player goes on
            try { return _m.Invoke(_target, _args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static bool CallByName(Component _c, string _name, object _value, bool _hasValue) {
            MethodInfo m = Method(_c, _name, 1) ?? Method(_c, _name, 0);
            if (m == null) return false;
            object r = Invoke(m, _c, m.GetParameters().Length == 1 ? new object[] { _value } : null);
            if (r is IEnumerator e && _c is MonoBehaviour mb) StartRoutine(mb, e);
            return true;
        }

        #endregion

        #region Lifecycle

        internal static void Enter(Component _c) {
            if (!(_c is MonoBehaviour mb) || mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            behaviours.Add(mb);
            Call(mb, "Awake");
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Enable(mb);
        }

        internal static void Enable(MonoBehaviour _mb) {
            if (_mb.enabledCalled) return;
            _mb.enabledCalled = true;
            Call(_mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour _mb) {
            if (!_mb.enabledCalled) return;
            _mb.enabledCalled = false;
            Call(_mb, "OnDisable");
        }

        internal static void ActivationChanged(GameObject _go, bool _active) {
            if (deferDepth > 0 || (Loading != null && _go.scene.data == Loading)) return;
            foreach (Component c in _go.components.ToArray()) {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                if (_active) {
                    if (!mb.awoken) Enter(mb);
                    else if (mb.enabled) Enable(mb);
                }
                else if (mb.awoken) {
                    Disable(mb);
                    foreach (Coroutine r in mb.routines) r.stopped = true;
                }
            }
            foreach (Transform t in _go.transform.children.ToArray())
                if (t.gameObject.activeSelf && !t.gameObject.destroyed) ActivationChanged(t.gameObject, _active);
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartRoutine(MonoBehaviour _mb, IEnumerator _routine) {
            if (_routine == null) return null;
            Coroutine c = new Coroutine(_mb, _routine);
            if (!_mb.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + _mb.name + "' is inactive!");
                c.finished = true;
                return c;
            }
            _mb.routines.Add(c);
            c.Step();
            if (!c.finished) routines.Add(c);
            return c;
        }

        internal static void AddInvoke(MonoBehaviour _mb, string _method, float _time, float _repeat) {
            invokes.Add(new Invocation { target = _mb, method = _method, at = Time.time + _time, repeat = _repeat });
        }

        internal static void CancelInvoke(MonoBehaviour _mb, string _method) {
            invokes.RemoveAll(i => i.target == _mb && (_method == null || i.method == _method));
        }


        static void RunRoutines(bool _endOfFrame) {
            foreach (Coroutine c in routines.ToArray()) {
                if (c.finished) continue;
                if (c.stopped || c.owner == null) { c.finished = true; continue; }
                if (c.endOfFrame != _endOfFrame || (!_endOfFrame && c.Waiting)) continue;
                c.Step();
            }
            routines.RemoveAll(c => c.finished);
            foreach (MonoBehaviour mb in behaviours) mb.routines.RemoveAll(c => c.finished);
        }

        static void RunInvokes() {
            foreach (Invocation i in invokes.ToArray()) {
                if (i.at > Time.time + 1e-5f || !invokes.Contains(i)) continue;
                if (i.target == null) { invokes.Remove(i); continue; }
                if (i.repeat >= 0) i.at += Math.Max(i.repeat, FrameStep); else invokes.Remove(i);
                MethodInfo m = Method(i.target, i.method, 0);
                if (m == null) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else Invoke(m, i.target, null);
            }
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object _obj, float _at) {
            if (_obj.destroyPending) return;
            _obj.destroyPending = true;
            destroys.Add(new KeyValuePair<Object, float>(_obj, _at));
        }

        internal static void DestroyNow(Object _obj) {
            if (_obj.destroyed) return;
            if (_obj is GameObject go) {
                // as Unity: the object's components get OnDestroy before its children's
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                go.destroyed = true;
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.MoveToScene(null);
            }
            else if (_obj is Component c) {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
            }
            else _obj.destroyed = true;
        }

        static void DestroyComponent(Component _c) {
            if (_c is MonoBehaviour mb && mb.awoken) {
                Disable(mb);
                Call(mb, "OnDestroy");
                behaviours.Remove(mb);
                invokes.RemoveAll(i => i.target == mb);
                foreach (Coroutine r in mb.routines) r.stopped = true;
            }
            _c.destroyed = true;
        }

        static void RunDestroys() {
            foreach (KeyValuePair<Object, float> d in destroys.ToArray()) {
                if (d.Value > Time.time + 1e-5f) continue;
                destroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        #endregion

        static bool Live(MonoBehaviour _mb) { return !_mb.destroyed && _mb.enabled && _mb.gameObject.activeInHierarchy; }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame() {
            // Each frame advances time by the fixed FrameStep, and the loop has no FixedUpdate,
            // physics or rendering step, unlike Unity's player loop. Routines waiting for the end
            // of the frame resume right after LateUpdate.
            Time.Advance(FrameStep);
            SceneManager.RunLoads();
            Input.Dispatch();
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Live(mb)) Call(mb, "Update");
            RunInvokes();
            RunRoutines(false);
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.started && Live(mb)) Call(mb, "LateUpdate");
            RunRoutines(true);
            RunDestroys();
            SceneManager.RunUnloads();
            Input.EndFrame();
        }

        /// <summary>Clears every object, scene and timer: a new start of the player.</summary>
        public static void Reset() {
            foreach (GameObject go in AllObjects()) DestroyNow(go);
            behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear();
            SceneManager.Clear();
            Resources.Clear();
            Input.Clear();
            Time.Reset();
        }
    }
}
