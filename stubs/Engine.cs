// Stand-in for Unity's engine services the game calls: Time, Debug, Application, Resources, Screen, Cursor, WWW,
// TextAsset, and the parts that are not rebuilt (renderers, audio, particles, Animator) keeping their state only.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class Time {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        internal static void Advance(float _dt) { deltaTime = _dt; time += deltaTime; }
        internal static void Reset() { time = deltaTime = 0; }
    }

    public static class Debug {
        public static void Log(object _message) { Console.WriteLine(_message); }
        public static void LogFormat(string _format, params object[] _args) { Console.WriteLine(_format, _args); }
        /// <summary>
        /// Warnings and errors go to the console like Log here, with no level, unlike Unity, which
        /// marks them as warnings and errors.
        /// </summary>
        public static void LogWarning(object _message) { Console.WriteLine(_message); }
        public static void LogError(object _message) { Console.WriteLine(_message); }
        public static void LogException(Exception _e) { Console.WriteLine(_e.GetType().Name + ": " + _e.Message + "\n" + _e.StackTrace); }
    }

    public static class Application {
        static string Setting(string _variable, string _folder) {
            string v = Environment.GetEnvironmentVariable(_variable);
            return string.IsNullOrEmpty(v) ? Path.Combine(AppContext.BaseDirectory, _folder) : v;
        }
        public static string streamingAssetsPath { get { return Setting("STREAMING_ASSETS_PATH", "StreamingAssets"); } }
        public static string persistentDataPath {
            get { string p = Setting("PERSISTENT_DATA_PATH", "PersistentData"); Directory.CreateDirectory(p); return p; }
        }
        public static bool isQuitting { get; private set; }
        /// <summary>
        /// In this stub Quit only sets isQuitting and logs, while Unity closes the running player.
        /// </summary>
        public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string _text) { text = _text; }
    }

    public static class Resources {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object[]> sheets = new Dictionary<string, Object[]>();

        /// <summary>The host registers an asset (a prefab built in code, a TextAsset, a sprite sheet) under its path.</summary>
        public static void Register(string _path, Object _asset) { assets[_path] = _asset; }
        public static void RegisterAll(string _path, Object[] _assets) { sheets[_path] = _assets; }
        /// <summary>The host builds a prefab (its root with the given components): its objects belong to no scene and get no messages until instantiated.</summary>
        public static GameObject RegisterPrefab(string _path, Action<GameObject> _build, params Type[] _components) {
            bool outer = PlayerLoop.AssetMode;
            PlayerLoop.AssetMode = true;
            try {
                GameObject go = new GameObject(_path, _components);
                _build(go);
                Register(_path, go);
                return go;
            }
            finally { PlayerLoop.AssetMode = outer; }
        }
        internal static void Clear() { assets.Clear(); sheets.Clear(); }

        public static T Load<T>(string _path) where T : Object { return Load(_path, typeof(T)) as T; }
        public static Object Load(string _path) { return Load(_path, typeof(Object)); }
        public static Object Load(string _path, Type _type) {
            if (assets.TryGetValue(_path, out Object a)) {
                if (_type.IsInstanceOfType(a)) return a;
                if (a is GameObject go && typeof(Component).IsAssignableFrom(_type)) return go.GetComponent(_type);
            }
            // When nothing is registered under the path, this stub gives a blank 4 by 4 sprite or
            // texture or an empty clip, where Unity returns null. Other types give null in both.
            string n = Path.GetFileName(_path);
            if (_type == typeof(Sprite)) { Texture2D t = new Texture2D(4, 4); t.name = n; return Blank(t, n); }
            if (_type == typeof(Texture2D)) { Texture2D t = new Texture2D(4, 4); t.name = n; return t; }
            if (_type == typeof(AudioClip)) return new AudioClip { name = n };
            return null;
        }
        static Sprite Blank(Texture2D _t, string _name) {
            Sprite s = Sprite.Create(_t, new Rect(0, 0, _t.width, _t.height), new Vector2(0.5f, 0.5f));
            s.name = _name;
            return s;
        }

        public static T[] LoadAll<T>(string _path) where T : Object {
            if (!sheets.TryGetValue(_path, out Object[] all)) return new T[0];
            return Array.ConvertAll(Array.FindAll(all, o => o is T), o => (T)o);
        }
    }

    public static class Screen {
        public static int width { get; private set; } = 1366;
        public static int height { get; private set; } = 768;
        public static void SetResolution(int _w, int _h, bool _fullscreen) {
            if (_w > 0 && _h > 0) { width = _w; height = _h; }
        }
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor {
        public static bool visible { get; set; } = true;
        public static Texture2D texture { get; private set; }
        /// <summary>
        /// The hotspot and mode are ignored here, and only the texture is kept.
        /// </summary>
        public static void SetCursor(Texture2D _texture, Vector2 _hotspot, CursorMode _mode) { texture = _texture; }
    }

    // reads a file:// address at once
    public class WWW {
        public byte[] bytes { get; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public bool isDone { get { return true; } }
        /// <summary>
        /// The file is read at once in the constructor, so isDone is always true and only file
        /// addresses work, unlike Unity's WWW, which loads over time.
        /// </summary>
        public WWW(string _url) { bytes = File.ReadAllBytes(new Uri(_url).LocalPath); }
    }

    #region Renderers (the renderer is not rebuilt: they keep what they show)

    public class Material : Object {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        public Color color { get { return colors["_Color"]; } set { colors["_Color"] = value; } }
        public bool HasProperty(string _name) { return colors.ContainsKey(_name); }
        public void SetColor(string _name, Color _color) { colors[_name] = _color; }
    }

    public class Renderer : Component {
        Material mat;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds {
            get {
                if (sprite == null) return base.bounds;
                Vector3 s = transform.lossyScale;
                Bounds b = sprite.bounds;
                return new Bounds(transform.position + Vector3.Scale(b.center, s),
                    new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), 0));
            }
        }
    }

    public class MeshRenderer : Renderer { }


    public class TextMesh : Component {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }

    #endregion

    #region Audio (plays nothing, keeps its state)

    public class AudioClip : Object {
        public float length { get; set; }
    }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public AudioClip lastPlayed { get; private set; }
        public void Play() { isPlaying = clip != null; lastPlayed = clip; }
        /// <summary>
        /// The delay is ignored and the clip plays at once, unlike in Unity.
        /// </summary>
        public void PlayDelayed(float _delay) { Play(); }
        public void PlayOneShot(AudioClip _clip, float _volume = 1) { lastPlayed = _clip; }
        public void Stop() { isPlaying = false; }
        public static void PlayClipAtPoint(AudioClip _clip, Vector3 _pos, float _volume = 1) { }
    }

    #endregion

    #region Particles and animation (kept as state)

    public class ParticleSystem : Component {
        public struct Particle {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
            public Color32 startColor { get; set; }
        }
        public struct MainModule {
            internal ParticleSystem owner;
            public int maxParticles { get { return owner.maxParticles; } set { owner.maxParticles = value; } }
            public float duration { get { return owner.duration; } }
        }
        public struct VelocityOverLifetimeModule {
            internal ParticleSystem owner;
            public float y { get { return owner.velocityY; } set { owner.velocityY = value; } }
        }
        internal float duration = 1, velocityY;
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule { owner = this }; } }
        internal int maxParticles = 100;
        readonly List<Particle> particles = new List<Particle>();
        public bool isPlaying { get; private set; }
        public MainModule main { get { return new MainModule { owner = this }; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Emit(int _count) { for (int i = 0; i < _count && particles.Count < maxParticles; i++) particles.Add(new Particle { position = transform.position, remainingLifetime = 1 }); }
        public int GetParticles(Particle[] _out) {
            int n = Math.Min(_out.Length, particles.Count);
            particles.CopyTo(0, _out, 0, n);
            return n;
        }
        public void SetParticles(Particle[] _in, int _count) { particles.Clear(); for (int i = 0; i < _count; i++) particles.Add(_in[i]); }
    }

    public struct AnimatorStateInfo {
        public float length { get; internal set; }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string state { get; private set; }
        public void Play(string _state) { state = _state; }
        public void Update(float _deltaTime) { } // Play has switched the state already
        /// <summary>
        /// This always gives a length of 1 for any layer and whatever is playing, unlike Unity,
        /// which reports the current state's length.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer) { return new AnimatorStateInfo { length = 1 }; }
    }

    #endregion
}
