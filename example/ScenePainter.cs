// The painter (ScreenPainter): the canvas under PaintManager (which zooms by its own scale) with the painter's
// ScreenGame, the colour button template with its five sprites in the scrolled buttons, the number sprite, the token
// trail, and PaintUI's controls on the right (pixels of a canvas a hundredth of a unit each).
using System;
using System.Collections.Generic;
using Evberio.Painting;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
    public static partial class Scenes {
        static partial void RegisterPainter() { SceneManager.Register("ScreenPainter", Painter); }

        static void Painter() {
            SceneCamera();
            Events();
            SpriteRenderer back = SpriteObj("Back", null, 0, 0, "painter_back").GetComponent<SpriteRenderer>();
            // PaintManager and ScreenGame share one object at x -1.2. The canvas below is its
            // child and moves with it.
            GameObject painter = Obj("Painter", null, -1.2f, 0, typeof(PaintManager), typeof(ScreenGame));
            PaintManager pm = painter.GetComponent<PaintManager>();
            ScreenGame screen = painter.GetComponent<ScreenGame>();
            Set(screen, "MusicTracks", new string[0]);

            GameObject canvas = Obj("Canvas", painter.transform, 0, 0, typeof(SpriteRenderer), typeof(PaintCanvas));
            canvas.tag = "Painter";
            // the brush's stamp: the white pixels are stamped
            Texture2D stamp = new Texture2D(7, 7);
            // new Color[49] holds 7 by 7 default colours. ConvertAll maps every one to white, so
            // every pixel of the stamp is stamped.
            stamp.SetPixels(Array.ConvertAll(new Color[49], c => Color.white));
            // The pivot (0.5, 0.5) centres the 7 by 7 stamp.
            Set(canvas.GetComponent<PaintCanvas>(), "Stamp", Sprite.Create(stamp, new Rect(0, 0, 7, 7), new Vector2(0.5f, 0.5f)));

            // colour buttons: four a row from the content's (-0.84, 1.4), three rows seen
            GameObject buttons = Obj("Buttons", null, 5.63f, 0.5f, typeof(BoxCollider2D), typeof(PaintScrollButtons));
            buttons.GetComponent<BoxCollider2D>().size = new Vector2(2.3f, 1.7f);
            // The 1.7-high box raised by 0.84 spans local y -0.01 to 1.69, which is world y 0.49
            // to 2.19 under the parent at 0.5.
            buttons.GetComponent<BoxCollider2D>().offset = new Vector2(0, 0.84f);
            Transform content = Obj("Content", buttons.transform).transform;
            Set(buttons.GetComponent<PaintScrollButtons>(), "Content", content);
            GameObject button = SpriteObj("ColorButton", content, 0, 0, "button_color");
            button.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
            PaintButtonColor pb = button.AddComponent<PaintButtonColor>();
            Set(pb, "sprites", new Sprite[0]);
            pb.onUp = "";                       // Unity serializes a string as "", and the button runs RunOnUp
            // The parts load lower-cased names: button_color_color, button_color_number,
            // button_color_active and button_color_complete.
            foreach (string s in new[] { "Color", "Number", "Active", "Complete" }) SpriteObj(s, button.transform, 0, 0, "button_color_" + s.ToLower());
            // The button is a template and starts inactive. PaintManager receives it as
            // ColorButton.
            button.SetActive(false);

            GameObject number = SpriteObj("ANumSprite", null, 0, 0, "digit");
            number.SetActive(false);
            GameObject trail = Obj("TokenTrail", null, 0, 0, typeof(FlyingTokenTrail));
            SpriteObj("Token", trail.transform, 0, 0, "token_hint");
            Obj("Trail", trail.transform, 0, 0, typeof(ParticleSystem));
            // The painter's trail has a single icon, token_hint, the same sprite its Token child
            // shows.
            Set(trail.GetComponent<FlyingTokenTrail>(), "icons", new[] { Resources.Load<Sprite>("token_hint") });
            trail.SetActive(false);

            Set(pm, "Back", back);
            Set(pm, "Canvas", canvas.GetComponent<PaintCanvas>());
            Set(pm, "ColorButton", pb);
            Set(pm, "ANumSprite", number.GetComponent<SpriteRenderer>());
            Set(pm, "TokenTrail", trail.GetComponent<FlyingTokenTrail>());
            pm.Digits = new List<Sprite>();
            // This adds digit_1 to digit_16, so Digits[k - 1] holds digit_k. For example,
            // Digits[0] is digit_1.
            for (int i = 1; i <= 16; i++) pm.Digits.Add(Resources.Load<Sprite>("digit_" + i));

            // PaintUI's controls
            GameObject root = Obj("PaintUI", null, 5.63f, 0, typeof(RectTransform), typeof(Canvas));
            // A hundredth of a unit per pixel, so the 220-pixel-wide controls span 2.2 units at x
            // 5.63.
            root.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            PaintUI ui = root.AddComponent<PaintUI>();
            PaintButton("button_menu", root.transform, 0, 355, 200, screen.OpenIngame);
            ui.ProgressCurrent = Progress("ProgressCurrent", root.transform, 305);
            ui.ProgressAll = Progress("ProgressAll", root.transform, 265);
            ui.Picker = UI("Picker", root.transform, 0, -10, 220, 100, typeof(Image), typeof(ColorPicker)).GetComponent<ColorPicker>();
            GameObject toggle = UI("ToggleBrush", root.transform, -75, -100, 60, 60, typeof(Image), typeof(Toggle));
            // The toggle's new value goes straight to SetBrushPainting, true when it turns on.
            toggle.GetComponent<Toggle>().onValueChanged.AddListener(pm.SetBrushPainting);
            Set(ui, "ManualToggler", toggle);
            ui.BHint = PaintButton("button_hint", root.transform, 0, -100, 60, pm.Hint);
            // The Dropper receives the button's object, not the Button itself. Its click calls
            // pm.Dropper with true.
            Set(ui, "Dropper", PaintButton("button_dropper", root.transform, 75, -100, 60, () => pm.Dropper(true)).gameObject);
            GameObject zoom = UI("SliderZoom", root.transform, 0, -170, 220, 30, typeof(Image), typeof(Slider), typeof(SliderHandler));
            Set(ui, "SliderZoom", zoom.GetComponent<Slider>());
            GameObject backs = UI("Backs", root.transform, 0, -230, 220, 40);
            for (int i = 0; i < 3; i++) {
                // gradient is 0.2, 0.5 and 0.8 for x -75, 0 and 75. It is declared inside the
                // loop, so each lambda keeps its own value.
                float gradient = 0.2f + 0.3f * i;
                PaintButton("back_" + i, backs.transform, -75 + 75 * i, 0, 60, () => pm.SetBackColor(gradient));
            }
            Set(ui, "Backs", backs);
        }

        /// <summary>
        /// Builds a Button 50 pixels high and _w wide and wires _click to it. The button is
        /// returned for the callers that keep it.
        /// </summary>
        static Button PaintButton(string _name, Transform _parent, float _x, float _y, float _w, Action _click) {
            Button b = UI(_name, _parent, _x, _y, _w, 50, typeof(Image), typeof(Button)).GetComponent<Button>();
            b.onClick.AddListener(_click);
            return b;
        }

        /// <summary>
        /// Builds a 220 by 30 progress bar, fills its Bar image and text, and returns it for
        /// PaintUI's two progress fields.
        /// </summary>
        static ProgressBar Progress(string _name, Transform _parent, float _y) {
            ProgressBar p = UI(_name, _parent, 0, _y, 220, 30, typeof(ProgressBar)).GetComponent<ProgressBar>();
            Set(p, "Bar", UI("Bar", p.transform, 0, 0, 220, 30, typeof(Image)).GetComponent<Image>());
            p.displayText = UIText("Text", p.transform, 0, 0, 220, 30);
            return p;
        }
    }
}
