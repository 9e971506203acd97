// The host's part of Unity: starts a scene, turns the commands into input and frames, and prints what is shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
    /// <summary>
    /// Each input method sets the input state and then runs one frame, so its effect is in place
    /// before the next command.
    /// </summary>
    public static class Host {
        /// <summary>
        /// Numbers parse and print with a dot whatever the machine's locale.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>Registers the scenes and prefabs, loads the scene and runs its first frame.</summary>
        public static void Start(string _scene) {
            PlayerLoop.Reset();
            Scenes.RegisterAll();
            SceneManager.LoadScene(_scene);
            // One frame runs after loading, so the scene has run once before the first command.
            Frame();
        }

        public static void Frame() { PlayerLoop.Frame(); }

        public static void Wait(float _seconds) {
            // Runs whole frames of PlayerLoop.FrameStep. The 1e-4 margin stops float drift from
            // adding a frame: with a step of 0.02, waiting 0.1 runs 5 frames, not 6. Waiting 0
            // runs none.
            for (float t = 0; t < _seconds - 1e-4f; t += PlayerLoop.FrameStep) Frame();
        }

        // the pointer to a world point, through the scene's camera
        public static void Mouse(float _x, float _y) {
            // Camera.main is used first, else the first camera found. With no camera, the world
            // point maps at 100 pixels per unit around the screen's centre.
            Camera cam = Camera.main ?? (Camera.allCameras.Length > 0 ? Camera.allCameras[0] : null);
            Vector3 w = new Vector3(_x, _y, 0);
            Input.SetMouse(cam != null ? cam.WorldToScreenPoint(w) : new Vector3(w.x * 100 + Screen.width / 2f, w.y * 100 + Screen.height / 2f));
            Frame();
        }
        public static void Down(int _b = 0) { Input.SetButton(_b, true); Frame(); }
        public static void Up(int _b = 0) { Input.SetButton(_b, false); Frame(); }
        /// <summary>
        /// Move, press and release each get their own frame, three frames in all.
        /// </summary>
        public static void Click(float _x, float _y, int _b = 0) { Mouse(_x, _y); Down(_b); Up(_b); }
        /// <summary>
        /// The button stays down across the second move, so that frame sees a drag.
        /// </summary>
        public static void Drag(float _x1, float _y1, float _x2, float _y2, int _b = 0) { Mouse(_x1, _y1); Down(_b); Mouse(_x2, _y2); Up(_b); }
        public static void Key(string _keys) {
            // Keys joined by '+' are held together, as in "LeftShift+LeftControl+F1". A name that
            // isn't a KeyCode throws ArgumentException, which Run reports.
            Input.SetKeys(_keys.Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k)));
            Frame();
        }
        public static void Scroll(float _d) { Input.SetScroll(_d); Frame(); }

        /// <summary>Clicks the active, interactable UI Button named so; false when there is none.</summary>
        public static bool Press(string _name) {
            // Only an active, enabled, interactable button counts, so a disabled one is reported
            // as missing.
            Button b = Find<Button>(_name, x => x.isActiveAndEnabled && x.interactable);
            bool done = b != null && EventSystem.Press(b);
            if (!done) Console.WriteLine("no active button " + _name);
            // A frame runs even on failure, so the command costs the same time either way.
            Frame();
            return done;
        }

        /// <summary>Puts the text into the InputField named so, a character at a time as typing does.</summary>
        public static void Type(string _name, string _text) {
            InputField f = Find<InputField>(_name, x => x.isActiveAndEnabled);
            if (f == null) { Console.WriteLine("no input field " + _name); return; }
            // Each character goes through the text setter in turn; onEndEdit then fires once with
            // the whole text, as it does when typing ends.
            foreach (char c in _text) f.text += c;
            f.onEndEdit.Invoke(f.text);
            Frame();
        }

        /// <summary>
        /// Returns the first active object of that name, in PlayerLoop.AllObjects order, whose
        /// component T passes _ok; null when there is none.
        /// </summary>
        public static T Find<T>(string _name, Func<T, bool> _ok = null) where T : Component {
            foreach (GameObject go in PlayerLoop.AllObjects()) {
                if (go.name != _name || !go.activeInHierarchy) continue;
                T c = go.GetComponent<T>();
                if (c != null && (_ok == null || _ok(c))) return c;
            }
            return null;
        }

        /// <summary>
        /// The path runs from the root with names joined by '/', as in "Canvas/Panel/Button".
        /// </summary>
        static string Path(Transform _t) { return _t.parent == null ? _t.name : Path(_t.parent) + "/" + _t.name; }
        // a sprite made in code has no name of its own: it shows its texture's
        static string Name(Sprite _s) { return _s == null ? "none" : _s.name != "" ? _s.name : _s.texture.name; }
        /// <summary>
        /// At most two decimals, with trailing zeros dropped: 2 prints "2" and 1.234 prints "1.23".
        /// </summary>
        static string F(float _v) { return _v.ToString("0.##", Inv); }
        static string C(Color _c) { return ColorHex(_c); }
        /// <summary>
        /// RGBA in hex with alpha last: opaque red is #FF0000FF.
        /// </summary>
        static string ColorHex(Color _c) { Color32 c = _c; return "#" + c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2"); }

        /// <summary>The renderer's stand-in: each active object whose path contains the text, with what it shows.</summary>
        public static string Show(string _text = "") {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in PlayerLoop.AllObjects()) {
                if (!go.activeInHierarchy) continue;
                string path = Path(go.transform);
                // An empty _text is contained in every path, so "show" with no argument lists
                // every active object.
                if (!path.Contains(_text)) continue;
                Vector3 p = go.transform.position;
                sb.Append(path).Append(" (").Append(F(p.x)).Append(", ").Append(F(p.y)).Append(")");
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                if (sr != null && sr.enabled) sb.Append(" sprite=").Append(Name(sr.sprite)).Append(" color=").Append(C(sr.color));
                TextMesh tm = go.GetComponent<TextMesh>();
                // TextMesh has no enabled flag, so it prints whenever present. Newlines are
                // escaped to keep each object on one line.
                if (tm != null) sb.Append(" text=\"").Append(tm.text.Replace("\n", "\\n")).Append("\" color=").Append(C(tm.color));
                Text tx = go.GetComponent<Text>();
                if (tx != null && tx.enabled) sb.Append(" text=\"").Append(tx.text.Replace("\n", "\\n")).Append("\"");
                Image im = go.GetComponent<Image>();
                if (im != null && im.enabled) sb.Append(" image=").Append(Name(im.sprite)).Append(" color=").Append(C(im.color));
                Button bt = go.GetComponent<Button>();
                if (bt != null) sb.Append(bt.interactable ? " button" : " button(disabled)");
                InputField inp = go.GetComponent<InputField>();
                if (inp != null) sb.Append(" input=\"").Append(inp.text).Append("\"");
                sb.Append('\n');
            }
            return sb.ToString();
        }

        /// <summary>
        /// A malformed number throws FormatException, which Run catches.
        /// </summary>
        static float N(string _s) { return float.Parse(_s, Inv); }

        /// <summary>Runs one command line; false at `quit`.</summary>
        public static bool Run(string _line) {
            // Runs of spaces count as one, and a blank line does nothing.
            string[] a = _line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return true;
            int b = 0;
            try {
                switch (a[0]) {
                    case "mouse": Mouse(N(a[1]), N(a[2])); break;
                    case "down": Down(a.Length > 1 ? int.Parse(a[1]) : 0); break;
                    case "up": Up(a.Length > 1 ? int.Parse(a[1]) : 0); break;
                    // The button number is optional: "click 1 2" uses button 0, and "click 1 2 1"
                    // uses button 1.
                    case "click": if (a.Length > 3) b = int.Parse(a[3]); Click(N(a[1]), N(a[2]), b); break;
                    case "drag": if (a.Length > 5) b = int.Parse(a[5]); Drag(N(a[1]), N(a[2]), N(a[3]), N(a[4]), b); break;
                    case "key": Key(a[1]); break;
                    case "scroll": Scroll(N(a[1])); break;
                    case "press": Press(a[1]); break;
                    // The text is the rest of the line after the field name, inner spaces kept:
                    // "type Name hello world" types "hello world".
                    case "type": Type(a[1], _line.Trim().Substring(_line.Trim().IndexOf(a[1], a[0].Length) + a[1].Length).TrimStart()); break;
                    case "wait": Wait(N(a[1])); break;
                    case "show": Console.Write(Show(a.Length > 1 ? a[1] : "")); break;
                    // This is the only command that returns false.
                    case "quit": return false;
                    default: Console.WriteLine("unknown command: " + a[0]); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
                // A missing word, a bad number or an unknown key is printed and the run goes on.
                // Any other exception passes up to the caller.
                Console.WriteLine("bad command: " + _line + " (" + e.Message + ")");
            }
            return true;
        }
    }
}
