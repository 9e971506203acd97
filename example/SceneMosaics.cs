// The colour mosaic game (ScreenMosaics): the roots that ScreenMosaics finds by name or that must start before it (the
// colour buttons, the scales, the bonus buttons, the mouse switcher, the menu button, the frame's sixteen parts, the
// popup), then the screen with the grid's field (cell and digit templates), the markers, the bottles, the question's
// glow, the lamp, the dog, the rocket and its trail, the mini-game, the token trail, the flying message and the coins
// label; the summary and in-game windows.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example {
    public static partial class Scenes {
        static partial void RegisterMosaics() {
            SceneManager.Register("ScreenMosaics", Mosaics);

            // the cells' sheet: 0 unopened, k the colour k, 48..51 the empty and mistake marks of the two tool themes
            Texture2D cell = new Texture2D(40, 40);
            Sprite[] cells = new Sprite[52];
            for (int i = 0; i < cells.Length; i++) {
                cells[i] = Sprite.Create(cell, new Rect(0, 0, 40, 40), new Vector2(0.5f, 0.5f));
                // The names run from cells_1_0 to cells_1_51. The mini-game's cell and nest
                // templates load cells_1_0 by that name.
                cells[i].name = "cells_1_" + i;
            }
            Resources.RegisterAll("cells_1", cells);

            // the bonus buttons' charge bar: 78 pixels high, cropped as the bonus charges
            Sprite bar = Sprite.Create(new Texture2D(60, 78) { name = "buff_progressbar" }, new Rect(0, 0, 60, 78), new Vector2(0.5f, 0));
            Resources.Register("buff_progressbar", bar);

            // The prefab only holds a SpriteRenderer with mate_coin. The scales receive it below
            // through Resources.Load<GameObject>("MateCoin").
            Resources.RegisterPrefab("MateCoin", go => go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("mate_coin"));

            Resources.RegisterPrefab("WindowSummary", go => {
                WSummary w = Window<WSummary>(go, out Transform box);
                w.labels = new[] { "SUMMARY" };
                UIText("Title", box, 0, 180);
                Image[] stars = new Image[3];
                for (int i = 0; i < 3; i++) {
                    // x is -120 + 120 * i, so the three stars sit at -120, 0 and 120, all at y 80.
                    stars[i] = UI("Star" + (i + 1), box, -120 + 120 * i, 80, 80, 80, typeof(Image)).GetComponent<Image>();
                    stars[i].sprite = Resources.Load<Sprite>("star");
                }
                Set(w, "StarImages", stars);
                Set(w, "CoinsText", UIText("Coins", box, 0, 0));
                Set(w, "TimeText", UIText("Time", box, 0, -60));
                GameObject next = UIButton("ButtonNext", box, 0, -90, w.Next).gameObject;
                next.SetActive(false); // the painter's summary shows it (Init)
                Set(w, "ButtonNext", next);
                UIButton("ButtonExit", box, 0, -170, w.Exit);
            });
            Resources.RegisterPrefab("WindowIngame", go => {
                WIngame w = Window<WIngame>(go, out Transform box);
                w.labels = new[] { "PAUSE" };
                UIText("Title", box, 0, 180);
                // The four buttons step down by 80: y 90, 10, -70 and -150.
                UIButton("ButtonContinue", box, 0, 90, w.Continue);
                UIButton("ButtonRestart", box, 0, 10, w.Restart);
                UIButton("ButtonSettings", box, 0, -70, w.Settings);
                UIButton("ButtonExit", box, 0, -150, w.Exit);
            });
        }

        /// <summary>
        /// Loads _name + i for i from 0 to _count - 1. A count of zero gives an empty array.
        /// Several screens rely on the numbering starting at 0, for example digit_0 and point_0.
        /// </summary>
        static Sprite[] Sprites(string _name, int _count) {
            Sprite[] s = new Sprite[_count];
            for (int i = 0; i < _count; i++) s[i] = Resources.Load<Sprite>(_name + i);
            return s;
        }

        /// <summary>
        /// Adds a square BoxCollider2D with sides of _size local units and returns the same object,
        /// so calls can chain into AddComponent.
        /// </summary>
        static GameObject Clickable(GameObject _go, float _size) {
            _go.AddComponent<BoxCollider2D>().size = new Vector2(_size, _size);
            return _go;
        }

        /// <summary>
        /// A TextMesh needs a MeshRenderer to be drawn, so both are added together.
        /// </summary>
        static GameObject TextObj(string _name, Transform _parent, float _x, float _y) {
            return Obj(_name, _parent, _x, _y, typeof(TextMesh), typeof(MeshRenderer));
        }

        static void Mosaics() {
            SceneCamera();
            Events();
            SpriteObj("Back", null, 0, 0, "mosaics_back");

            // the colour buttons: colour, border, patch (done / selected)
            GameObject colors = Obj("PanelColors", null, -6.2f, 0, typeof(ButtonColorPanel));
            for (int i = 0; i < 8; i++) {
                // y is 2.6 - 0.65 * i, so the eight buttons run from 2.6 down to -1.95, 0.65
                // apart, each with a 0.55 collider.
                GameObject b = Clickable(SpriteObj("Color" + i, colors.transform, 0, 2.6f - 0.65f * i, "button_color"), 0.55f);
                SpriteObj("Border", b.transform, 0, 0, "button_color_border");
                Obj("Patch", b.transform, 0, 0, typeof(SpriteRenderer));
                // Index 0 is the done patch and index 1 the selected patch.
                Set(b.AddComponent<ButtonColor>(), "Patch", new[] { Resources.Load<Sprite>("color_complete"), Resources.Load<Sprite>("color_selected") });
            }

            // the scales with the coins won
            Mate mate = Obj("Scales", null, 0, 0, typeof(Mate)).GetComponent<Mate>();
            GameObject head = SpriteObj("head", mate.transform, 0, 0.3f, "mate_head");
            Set(mate, "head", head);
            Set(mate, "eyes", SpriteObj("eyes", head.transform, 0, 0.05f, "mate_eyes"));
            foreach (string side in new[] { "left", "right" }) {
                GameObject hand = SpriteObj("hand_" + side, mate.transform, 0, 0, "mate_hand");
                Set(mate, "hand_" + side, hand);
                // side[0] is 'l' or 'r', so the fields filled are bowl_l and bowl_r, while the
                // hands go to hand_left and hand_right. The bowls hang 0.4 to either side, 0.3
                // below their hand.
                Set(mate, "bowl_" + side[0], SpriteObj("bowl_" + side[0], hand.transform, side == "left" ? -0.4f : 0.4f, -0.3f, "mate_bowl"));
            }
            Set(mate, "coin", Resources.Load<GameObject>("MateCoin"));
            // The animator's object starts inactive, so it draws nothing until something turns it
            // on.
            GameObject anim = Obj("anim", mate.transform, 0, 0, typeof(SpriteRenderer), typeof(Animator));
            anim.SetActive(false);
            Set(mate, "anim", anim.GetComponent<Animator>());

            // the bonus buttons: back, icon, light, dark, charge bar's dark, bar and lock
            GameObject buffs = Obj("PanelBuffs", null, 4.82f, -0.2f);
            // BType is a non-public enum nested in SpriteButtonBuff, so it is reached by
            // reflection. If that lookup returned null, Enum.ToObject below would throw.
            Type buffType = typeof(SpriteButtonBuff).GetNestedType("BType", BindingFlags.NonPublic);
            SpriteButtonBuff[] buttons = new SpriteButtonBuff[4];
            for (int i = 0; i < 4; i++) {
                // y is 1.5 - i: 1.5, 0.5, -0.5 and -1.5, one unit apart with 0.9 colliders.
                GameObject b = Clickable(SpriteObj("Buff" + i, buffs.transform, 0, 1.5f - i, "buff_back"), 0.9f);
                foreach (string part in new[] { "Icon", "Light", "Dark", "ProgressDark", "ProgressBar", "ProgressLock" })
                    SpriteObj(part, b.transform, 0, 0, "buff_" + part.ToLower());
                buttons[i] = b.AddComponent<SpriteButtonBuff>();
                // Enum.ToObject turns i into the BType value with that number, so the buttons
                // carry values 0 to 3 in creation order.
                Set(buttons[i], "BuffType", Enum.ToObject(buffType, i));
            }

            MouseSwitcher switcher = Clickable(SpriteObj("MouseSwitcher", null, 5.8f, -3.2f, "mouse_0"), 0.6f).AddComponent<MouseSwitcher>();
            // mouse_0 and mouse_1, the switcher's two states.
            switcher.sprites = Sprites("mouse_", 2);
            SpriteButton menu = Clickable(SpriteObj("ButtonMenu", null, 6.2f, 3.3f, "button_menu"), 0.6f).AddComponent<SpriteButton>();
            menu.sprites = new Sprite[0];
            // The menu's parent can only be set once the screen object exists, further below.
            menu.onUp = "OpenIngame";

            // the frame, placed and stretched by CreateFrame in this order
            GameObject frame = Obj("Frame");
            foreach (string part in new[] { "BackTop", "BackLeft", "SepTop", "SepLeft", "LineV", "LineH", "TickTop", "TickLeft",
                "Top", "Bottom", "Left", "Right", "CornerTL", "CornerTR", "CornerBL", "CornerBR" })
                SpriteObj(part, frame.transform, 0, 0, "frame_" + part.ToLower());
            Obj("ParticlesSparkle", null, 0, 0, typeof(ParticleSystem));
            TextObj("Text", Obj("Popup", null, 0, 4.4f).transform, 0, 0);

            // the screen, the last root: the roots above start before it; the buttons send it their messages
            GameObject screen = Obj("ScreenMosaics", null, 0, 0, typeof(ScreenMosaics));
            ScreenMosaics sm = screen.GetComponent<ScreenMosaics>();
            // Now that the screen exists, it becomes the parent of the menu and the four bonus
            // buttons, which were built before it.
            menu.parent = screen;
            foreach (SpriteButtonBuff b in buttons) b.parent = screen;
            Set(sm, "MusicTracks", new[] { "music_mosaics" });

            CellsField field = Obj("Field", screen.transform, 0, 0, typeof(CellsField)).GetComponent<CellsField>();
            SpriteRenderer image = Obj("FieldImage", field.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            image.enabled = false;
            Set(field, "field", image);
            // y -10 keeps the template below the visible area.
            GameObject cellObj = Obj("Cell", field.transform, 0, -10, typeof(SpriteRenderer));   // the templates, out of sight
            Obj("Sprite", cellObj.transform, 0, 0, typeof(SpriteRenderer));
            Set(sm, "originalCell", cellObj.AddComponent<Cell>());
            GameObject digit = Obj("Digit", field.transform, 0, -10, typeof(SpriteRenderer));
            // Only slot 0 receives a Digit, the template. The other 19 slots stay null.
            Digit[] chain = new Digit[20];
            Set(digit.AddComponent<Digit>(), "strike", SpriteObj("Strike", digit.transform, 0, 0, "digit_strike").GetComponent<SpriteRenderer>());
            chain[0] = digit.GetComponent<Digit>();
            Set(sm, "chain", chain);
            // This loads digit_0 to digit_21. Slot 21 is then replaced by digit_question, so 0 to
            // 20 are numbers and 21 is the question mark.
            Sprite[] digits = Sprites("digit_", 22);
            digits[21] = Resources.Load<Sprite>("digit_question");
            Set(sm, "chainDigit", digits);
            // bonus_0 to bonus_11, the same twelve icons the office shop gets.
            sm.IconsBonuses = Sprites("bonus_", 12);

            SpriteRenderer[] markers = new SpriteRenderer[5];
            string[] names = { "MarkerCol", "MarkerRow", "MarkerColLine", "MarkerRowLine", "MarkerCell" };
            // names and markers share their index, so Markers[0] is MarkerCol and Markers[4]
            // MarkerCell.
            for (int i = 0; i < 5; i++) markers[i] = SpriteObj(names[i], screen.transform, 0, 0, "marker").GetComponent<SpriteRenderer>();
            Set(sm, "Markers", markers);
            Set(sm, "Scales", mate);
            Set(sm, "Buffs", buttons);
            Set(sm, "Field", field);

            GameObject bottles = SpriteObj("Mistakes", screen.transform, 5.8f, 2.2f, "mistakes_back");
            SpriteObj("Bottle", bottles.transform, 0, 0, "bottle");
            bottles.AddComponent<MistakeCounter>();
            GameObject attn = Obj("DigitAttn", screen.transform);
            attn.AddComponent<DigitAttn>().Sprite = SpriteObj("Glow", attn.transform, 0, 0, "digit_glow").GetComponent<SpriteRenderer>();
            SpriteObj("BuffLight", screen.transform, 0, 0, "buff_light").AddComponent<BuffLight>();

            // the bonuses: the dog and the rocket's trail (each copied for each cell), the rocket with its smoke and burst
            GameObject dog = SpriteObj("Dog", screen.transform, -8, 0, "dog");
            dog.AddComponent<Animator>();
            dog.AddComponent<BuffDog>();
            // The dog starts off-screen at x -8 and inactive.
            dog.SetActive(false);
            GameObject rocket = Obj("Rocket", screen.transform, 0, 3, typeof(ParticleSystem), typeof(BuffRocket));
            Obj("Smoke", rocket.transform, 0, 0, typeof(ParticleSystem));
            Obj("Burst", rocket.transform, 0, 0, typeof(ParticleSystem));
            GameObject rt = Obj("RocketTrail", rocket.transform, 0, 0, typeof(ParticleSystem), typeof(RocketTrail));
            SpriteObj("Sprite", rt.transform, 0, 0, "rocket");
            // The trail and the rocket both start inactive. Activating the rocket alone leaves the
            // trail off.
            rt.SetActive(false);
            rocket.SetActive(false);

            // the mini-game: its labels, the cell and nest templates (colliders within a cell: a block meets its nest
            // cells alone), the root with the nest and the blocks, the skip button
            Mini1010 mini = Obj("Mini1010", screen.transform, 0, 0, typeof(Mini1010)).GetComponent<Mini1010>();
            TextObj("Title", mini.transform, 0, 3);
            // The cell template loads cells_1_0, the first sprite of the sheet registered above.
            // Its 0.3 collider matches the nest cell's.
            GameObject mcell = Clickable(SpriteObj("Cell", mini.transform, 0, 0, "cells_1_0"), 0.3f);
            Set(mcell.AddComponent<Mini1010Cell>(), "sprite", mcell.GetComponent<SpriteRenderer>());
            Set(mini, "originalCell", mcell.GetComponent<Mini1010Cell>());
            GameObject nestCell = Clickable(SpriteObj("NestCell", mini.transform, 0, 0, "cells_1_0"), 0.3f);
            nestCell.AddComponent<Mini1010Nest>();
            nestCell.SetActive(false);
            Set(mini, "nestCell", nestCell);
            GameObject root = Obj("Root", mini.transform, 0, 0.2f);
            Set(mini, "root", root);
            Set(mini, "nest", Obj("Nest", root.transform));
            SpriteButton skip = Clickable(SpriteObj("ButtonSkip", mini.transform, 0, -2.6f, "button_skip"), 0.6f).AddComponent<SpriteButton>();
            TextObj("Text", skip.transform, 0, 0);
            skip.sprites = new Sprite[0];
            skip.onUp = "Skip";
            // The skip button names the mini-game's object as its parent, so Skip is addressed to
            // it rather than to the screen.
            skip.parent = mini.gameObject;
            // The mini-game's object is turned off only after all its children are built, so they
            // start inactive with it.
            mini.gameObject.SetActive(false);

            GameObject trail = Obj("TokenTrail", screen.transform, 0, 0, typeof(FlyingTokenTrail));
            FlyingTokenTrail ftt = trail.GetComponent<FlyingTokenTrail>();
            ftt.sprite = SpriteObj("Token", trail.transform).GetComponent<SpriteRenderer>();
            Obj("Trail", trail.transform, 0, 0, typeof(ParticleSystem));
            // token_0 to token_4. The flying message's icon below reuses token_4.
            Set(ftt, "icons", Sprites("token_", 5));
            trail.SetActive(false);
            Set(sm, "TokenTrail", ftt);

            GameObject message = Obj("MessageFlying", screen.transform, 0, 0, typeof(FlyingMessage));
            SpriteObj("Icon", message.transform, 0, 0, "token_4");
            TextObj("Text", message.transform, 0, 0);
            message.SetActive(false);
            Set(sm, "MessageFlying", message.GetComponent<FlyingMessage>());
            // The coins label is a child of the screen, in the top right at (4.8, 3.3).
            Set(sm, "coinsLabel", TextObj("Coins", screen.transform, 4.8f, 3.3f).GetComponent<TextMesh>());
        }
    }
}
