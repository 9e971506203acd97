// Stands in for the asset-store LeanTween library: the tweens, eases, loops and bezier paths that the game calls,
// advanced once a frame by a hidden "~LeanTween" object. Own code, written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

// Eases and loop types that the game names
public enum LeanTweenType {
    notUsed, linear, easeOutCubic, easeInOutCubic, easeInOutSine, easeInBack, easeOutBack, easeOutElastic, punch,
    once, clamp, pingPong
}

public static class LeanTween {
    private static readonly List<LTDescr> tweens = new List<LTDescr>();
    private static LeanTweenRunner runner;
    private static int lastId;

    public static LTDescr move (GameObject _go, Vector3 _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            Vector3 from = tr.position;
            return e => { tr.position = Lerp(from, _to, e); return e; };
        });
    }
    public static LTDescr move (GameObject _go, LTBezierPath _path, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => e => { tr.position = _path.point(e); return e; });
    }
    public static LTDescr moveLocal (GameObject _go, Vector3 _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            Vector3 from = tr.localPosition;
            return e => { tr.localPosition = Lerp(from, _to, e); return e; };
        });
    }
    public static LTDescr moveX (GameObject _go, float _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            float from = tr.position.x;
            return e => { Vector3 p = tr.position; p.x = from + (_to - from) * e; tr.position = p; return e; };
        });
    }
    public static LTDescr moveY (GameObject _go, float _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            float from = tr.position.y;
            return e => { Vector3 p = tr.position; p.y = from + (_to - from) * e; tr.position = p; return e; };
        });
    }
    public static LTDescr moveLocalY (GameObject _go, float _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            float from = tr.localPosition.y;
            return e => { Vector3 p = tr.localPosition; p.y = from + (_to - from) * e; tr.localPosition = p; return e; };
        });
    }
    // Turns the euler angles to _to, each angle the short way round
    public static LTDescr rotate (GameObject _go, Vector3 _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            Vector3 from = tr.eulerAngles;
            Vector3 to = new Vector3(from.x + Turn(from.x, _to.x), from.y + Turn(from.y, _to.y), from.z + Turn(from.z, _to.z));
            return e => { tr.eulerAngles = Lerp(from, to, e); return e; };
        });
    }
    // Turns by _add degrees about the world _axis through the object's position
    public static LTDescr rotateAround (GameObject _go, Vector3 _axis, float _add, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            float done = 0f;
            return e => { float angle = _add * e; tr.RotateAround(tr.position, _axis, angle - done); done = angle; return e; };
        });
    }
    public static LTDescr scale (GameObject _go, Vector3 _to, float _time) {
        Transform tr = _go.transform;
        return Add(_go, _time, () => {
            Vector3 from = tr.localScale;
            return e => { tr.localScale = Lerp(from, _to, e); return e; };
        });
    }
    // A float from _from to _to, handed to onUpdate
    public static LTDescr value (float _from, float _to, float _time) {
        return Add(null, _time, () => e => _from + (_to - _from) * e);
    }
    public static LTDescr value (GameObject _go, float _from, float _to, float _time) {
        return Add(_go, _time, () => e => _from + (_to - _from) * e);
    }
    public static LTDescr delayedCall (float _time, Action _action) {
        return Add(null, _time, () => e => e).setOnComplete(_action);
    }
    public static LTDescr delayedCall (GameObject _go, float _time, Action _action) {
        return Add(_go, _time, () => e => e).setOnComplete(_action);
    }

    // Removes the tweens without calling their onComplete
    public static void cancel (GameObject _go) {
        if ((object)_go == null) return;
        foreach (LTDescr d in tweens) if (ReferenceEquals(d.Target, _go)) d.Removed = true;
        tweens.RemoveAll(d => d.Removed);
    }
    public static void cancel (int _id) {
        int i = tweens.FindIndex(d => d.id == _id);
        if (i < 0) return;
        tweens[i].Removed = true;
        tweens.RemoveAt(i);
    }
    public static void cancelAll () {
        foreach (LTDescr d in tweens) d.Removed = true;
        tweens.Clear();
    }

    // One frame of every tween: called by the hidden object's Update
    internal static void Update (float _dt) {
        foreach (LTDescr d in tweens.ToArray()) {
            if (d.Removed) continue;
            if (d.HasTarget && d.Target == null) { Remove(d); continue; }   // its object was destroyed
            if (d.Step(_dt)) {
                Remove(d);
                if (d.OnComplete != null) d.OnComplete();
            }
        }
    }

    // The hidden object went away: its tweens go with it
    internal static void Drop (LeanTweenRunner _runner) {
        if (ReferenceEquals(runner, _runner)) cancelAll();
    }

    private static LTDescr Add (GameObject _go, float _time, Func<Func<float, float>> _begin) {
        if (runner == null) {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr(++lastId, _go, _time, _begin);
        tweens.Add(d);
        return d;
    }

    private static void Remove (LTDescr _d) {
        _d.Removed = true;
        tweens.Remove(_d);
    }

    private static Vector3 Lerp (Vector3 _a, Vector3 _b, float _e) {
        return _a + (_b - _a) * _e;
    }

    // The shortest turn from angle _from to angle _to, in degrees (-180..180)
    private static float Turn (float _from, float _to) {
        float d = (_to - _from) % 360f;
        if (d > 180f) d -= 360f;
        if (d < -180f) d += 360f;
        return d;
    }
}

// The hidden object's behaviour that advances the tweens every frame
internal class LeanTweenRunner : MonoBehaviour {
    void Update () {
        LeanTween.Update(Time.deltaTime);
    }
    void OnDestroy () {
        LeanTween.Drop(this);
    }
}

// One tween: its settings, set by chaining, and its progress
public class LTDescr {
    public int id;

    internal GameObject Target;
    internal bool HasTarget;
    internal bool Removed;
    internal Action OnComplete;

    private readonly float time;
    private readonly Func<Func<float, float>> begin;   // takes the start values when the tween starts
    private Func<float, float> apply;                  // sets the eased ratio, gives the value for onUpdate
    private Func<float, float> ease = t => t;
    private float delay;
    private float passed;
    private bool loop;
    private bool pingPong;
    private bool back;
    private Action<float> onUpdate;
    private Action onStart;

    internal LTDescr (int _id, GameObject _go, float _time, Func<Func<float, float>> _begin) {
        id = _id;
        Target = _go;
        HasTarget = (object)_go != null;
        time = _time;
        begin = _begin;
    }

    public LTDescr setDelay (float _delay) { delay = _delay; return this; }
    public LTDescr setOnComplete (Action _onComplete) { OnComplete = _onComplete; return this; }
    public LTDescr setOnUpdate (Action<float> _onUpdate) { onUpdate = _onUpdate; return this; }
    public LTDescr setOnStart (Action _onStart) { onStart = _onStart; return this; }

    // once plays one time; pingPong goes there and back, any other type restarts: both for ever
    public LTDescr setLoopType (LeanTweenType _loop) {
        loop = _loop != LeanTweenType.once;
        pingPong = _loop == LeanTweenType.pingPong;
        return this;
    }

    public LTDescr setEase (LeanTweenType _ease) {
        switch (_ease) {
            case LeanTweenType.easeOutCubic: ease = Ease.OutCubic; break;
            case LeanTweenType.easeInOutCubic: ease = Ease.InOutCubic; break;
            case LeanTweenType.easeInOutSine: ease = Ease.InOutSine; break;
            case LeanTweenType.easeInBack: ease = Ease.InBack; break;
            case LeanTweenType.easeOutBack: ease = Ease.OutBack; break;
            case LeanTweenType.easeOutElastic: ease = Ease.OutElastic; break;
            default: ease = t => t; break;   // linear, and notUsed as the game passes it
        }
        return this;
    }
    public LTDescr setEaseInSine () { ease = Ease.InSine; return this; }
    public LTDescr setEaseOutSine () { ease = Ease.OutSine; return this; }
    public LTDescr setEaseInOutSine () { ease = Ease.InOutSine; return this; }
    public LTDescr setEaseOutCubic () { ease = Ease.OutCubic; return this; }
    public LTDescr setEaseInExpo () { ease = Ease.InExpo; return this; }
    public LTDescr setEaseInBack () { ease = Ease.InBack; return this; }
    public LTDescr setEaseOutBack () { ease = Ease.OutBack; return this; }
    public LTDescr setEaseOutElastic () { ease = Ease.OutElastic; return this; }

    // Advances by _dt seconds; true when the tween has ended (the caller then runs onComplete)
    internal bool Step (float _dt) {
        if (delay > 0f) {
            delay -= _dt;
            if (delay > 0f) return false;
            _dt = -delay;
            delay = 0f;
        }
        if (apply == null) {
            apply = begin();
            if (onStart != null) onStart();
            if (Removed) return false;
        }
        passed += _dt;
        // a small slack so that a whole number of fixed frames reaches the end
        bool end = passed >= time - 0.0001f;
        float ratio = end ? 1f : passed / time;
        float value = apply(ease(back ? 1f - ratio : ratio));
        if (onUpdate != null) onUpdate(value);
        if (Removed || !end) return false;
        if (!loop) return true;
        passed = Math.Max(0f, passed - time);
        if (pingPong) back = !back;
        return false;
    }

    // Robert Penner's easing equations, t from 0 to 1
    private static class Ease {
        public static float InSine (float t) { return 1f - Mathf.Cos(t * Mathf.PI / 2f); }
        public static float OutSine (float t) { return Mathf.Sin(t * Mathf.PI / 2f); }
        public static float InOutSine (float t) { return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f; }
        public static float OutCubic (float t) { t -= 1f; return t * t * t + 1f; }
        public static float InOutCubic (float t) {
            if (t < 0.5f) return 4f * t * t * t;
            t = 2f * t - 2f;
            return t * t * t / 2f + 1f;
        }
        public static float InExpo (float t) { return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f)); }
        public static float InBack (float t) { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
        public static float OutBack (float t) { const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; }
        public static float OutElastic (float t) {
            const float p = 0.3f;
            if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
            return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - p / 4f) * (2f * Mathf.PI) / p) + 1f;
        }
    }
}

// A path of cubic bezier curves, four points each: start, end control, start control, end
public class LTBezierPath {
    private const int Steps = 20;   // samples a curve for its length

    public float length;

    private readonly Vector3[] pts;
    private readonly float[] lengths;   // path length at each sample

    public LTBezierPath (Vector3[] _pts) {
        pts = _pts;
        int curves = pts.Length / 4;
        lengths = new float[curves * Steps + 1];
        Vector3 last = pts[0];
        for (int i = 1; i < lengths.Length; i++) {
            Vector3 p = At(i);
            lengths[i] = lengths[i - 1] + (p - last).magnitude;
            last = p;
        }
        length = lengths[lengths.Length - 1];
    }

    // The point at _ratio (0 to 1) of the path's length
    public Vector3 point (float _ratio) {
        float r = Mathf.Clamp01(_ratio) * length;
        int i = 1;
        while (i < lengths.Length - 1 && lengths[i] < r) i++;
        float seg = lengths[i] - lengths[i - 1];
        float f = seg > 0f ? (r - lengths[i - 1]) / seg : 1f;
        return At(i - 1 + f);
    }

    // The point at sample _s (a fraction allowed) along the curves
    private Vector3 At (float _s) {
        int c = Math.Min((int)(_s / Steps), pts.Length / 4 - 1);
        float t = _s / Steps - c;
        float u = 1f - t;
        Vector3 a = pts[c * 4], c1 = pts[c * 4 + 2], c2 = pts[c * 4 + 1], b = pts[c * 4 + 3];
        return a * (u * u * u) + c1 * (3f * u * u * t) + c2 * (3f * u * t * t) + b * (t * t * t);
    }
}
