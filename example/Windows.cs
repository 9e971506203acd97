// The common windows (WBase): the root in pixels (a hundredth of a unit) with its canvas, CanvasGroup and script, the
// box canvas that WBase scales in (first_window), buttons with an Image, and Texts in the order of the window's labels.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example {
    public static partial class Scenes {
        /// <summary>
        /// Each window is built once as a prefab under its path, and the positions and sizes below
        /// are pixels of the 800 by 500 box that Window&lt;T&gt; puts at the root's centre, so y
        /// runs from -250 to 250.
        /// </summary>
        static partial void RegisterWindows() {
            Resources.RegisterPrefab("WindowEdit", go => {
                WEdit w = Window<WEdit>(go, out Transform box);
                UIText("Title", box, 0, 150);
                Set(w, "Comment", UIText("Comment", box, 0, -50));
                // The editor is 500 by 60 pixels, and its placeholder and text are children at its
                // centre, 480 wide, which leaves 10 pixels on each side.
                InputField f = UI("Editor", box, 0, 50, 500, 60, typeof(Image), typeof(InputField)).GetComponent<InputField>();
                f.placeholder = UIText("Placeholder", f.transform, 0, 0, 480);
                f.textComponent = UIText("Text", f.transform, 0, 0, 480);
                // The typed string is dropped, and each change only calls OnEditorUpdate.
                f.onValueChanged.AddListener(s => w.OnEditorUpdate());
                Set(w, "Editor", f);
                // Buttons are 200 wide, so at x -150 and 150 they span -250 to -50 and 50 to 250,
                // with 100 pixels between them.
                UIButton("ButtonOK", box, -150, -170, w.SetPlayerName);
                UIButton("ButtonCancel", box, 150, -170, w.Continue);
            });
            Resources.RegisterPrefab("WindowCredits", go => {
                WCredits w = Window<WCredits>(go, out Transform box);
                // Fourteen labels sit 32 pixels apart, Label0 at y 210 and Label13 at 210 - 13 *
                // 32 = -206.
                for (int i = 0; i < 14; i++) UIText("Label" + i, box, 0, 210 - i * 32);
                UIButton("ButtonOK", box, 0, -240, w.Continue);
            });
            Resources.RegisterPrefab("WindowConfirm", go => {
                WConfirm w = Window<WConfirm>(go, out Transform box);
                UIText("Message", box, 0, 60, 700, 200);
                UIButton("ButtonOK", box, -150, -170, w.OK);
                UIButton("ButtonCancel", box, 150, -170, w.Cancel);
            });
            Resources.RegisterPrefab("WindowInfo", go => {
                WInfo w = Window<WInfo>(go, out Transform box);
                UIText("Message", box, 0, 60, 700, 200);
                UIButton("ButtonOK", box, 0, -170, w.Continue);
            });
            Resources.RegisterPrefab("WindowPause", go => {
                WPause w = Window<WPause>(go, out Transform box);
                UIText("Title", box, 0, 180);
                // The order of the rows must match the two action arrays: rows 0 and 1 get sliders
                // wired to slide[i], and rows 2 and 3 get toggles wired to tick[i - 2], each row
                // 60 pixels below the last. For example, Cursor (i = 3) sits at y -80 and calls
                // SetCursor.
                string[] rows = { "Sound", "Music", "Fullscreen", "Cursor" };
                Action<float>[] slide = { w.SetSound, w.SetMusic };
                Action<bool>[] tick = { w.SetFullscreen, w.SetCursor };
                for (int i = 0; i < rows.Length; i++) {
                    UIText("Label" + rows[i], box, -200, 100 - i * 60, 300);
                    if (i < 2) {
                        Slider s = UI("Slider" + rows[i], box, 150, 100 - i * 60, 300, 40, typeof(Image), typeof(Slider)).GetComponent<Slider>();
                        s.onValueChanged.AddListener(slide[i]);
                        // Only the Sound slider gets a SliderHandler.
                        if (i == 0) s.gameObject.AddComponent<SliderHandler>();
                        Set(w, s.name, s);
                    }
                    else {
                        Toggle t = UI("Toggle" + rows[i], box, 40, 100 - i * 60, 40, 40, typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                        t.onValueChanged.AddListener(tick[i - 2]);
                        Set(w, t.name, t);
                    }
                }
                UIButton("ButtonOK", box, 0, -170, w.Continue);
            });
            // the help's pages, each with its arrows, on one canvas that WHelp moves; a click on the window (the whole
            // screen) closes it
            Resources.RegisterPrefab("WindowHelp", go => {
                // This window is not built by Window<T>, so the root has no Canvas and no box. Its
                // 1366 by 768 pixels at a scale of 0.01 make 13.66 by 7.68 units, and the
                // RectTransform cast below holds because that type is asked for as the root's
                // component.
                go.transform.localScale = new Vector3(0.01f, 0.01f, 1);
                ((RectTransform)go.transform).sizeDelta = new Vector2(1366, 768);
                go.AddComponent<CanvasGroup>();
                go.AddComponent<Image>();
                WHelp w = go.AddComponent<WHelp>();
                go.AddComponent<Button>().onClick.AddListener(w.Close);
                Transform pages = UI("Pages", go.transform, 0, 0, 1366, 768, typeof(Canvas)).transform;
                // n runs across all pages, so the 24 labels are named Label0 to Label23 and do not
                // restart on each page.
                int n = 0;
                foreach (int texts in new[] { 7, 7, 10 }) {
                    // The name reads childCount before UI adds the page, which gives Page0, Page1
                    // and Page2. On the ten-label page the last label sits at 200 - 9 * 40 = -160.
                    Transform page = UI("Page" + pages.childCount, pages, 0, 0, 800, 500, typeof(Canvas), typeof(Image)).transform;
                    for (int i = 0; i < texts; i++) UIText("Label" + n++, page, 0, 200 - i * 40);
                    // Every page gets its own ButtonLeft and ButtonRight under the same names, so
                    // only the parent page tells them apart.
                    UIButton("ButtonLeft", page, -330, -220, w.ShiftLeft);
                    UIButton("ButtonRight", page, 330, -220, w.ShiftRight);
                }
            }, typeof(RectTransform));
        }

        /// <summary>
        /// The script T is added after the box exists, and the box goes back through _box for the
        /// caller to fill.
        /// </summary>
        static T Window<T>(GameObject _go, out Transform _box) where T : WBase {
            _go.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            _go.AddComponent<Canvas>();
            _go.AddComponent<CanvasGroup>();
            _box = UI("Box", _go.transform, 0, 0, 800, 500, typeof(Canvas), typeof(Image)).transform;
            return _go.AddComponent<T>();
        }

        // UI objects: position and size in their canvas' pixels
        static GameObject UI(string _name, Transform _parent, float _x, float _y, float _w, float _h, params Type[] _components) {
            // RectTransform is put ahead of the caller's component types, and its size is set
            // after Obj has made the object.
            GameObject go = Obj(_name, _parent, _x, _y, [typeof(RectTransform), .. _components]);
            ((RectTransform)go.transform).sizeDelta = new Vector2(_w, _h);
            return go;
        }

        static Text UIText(string _name, Transform _parent, float _x, float _y, float _w = 700, float _h = 36) {
            return UI(_name, _parent, _x, _y, _w, _h, typeof(Text)).GetComponent<Text>();
        }

        static Button UIButton(string _name, Transform _parent, float _x, float _y, Action _click) {
            Button b = UI(_name, _parent, _x, _y, 200, 60, typeof(Image), typeof(Button)).GetComponent<Button>();
            b.onClick.AddListener(_click);
            return b;
        }
    }
}
