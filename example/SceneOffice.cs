// The office (ScreenOffice) with its free levels: the screen (the exit button sends it Close), and StuffFree with
// InSceneFree, the root that the frames, arrows and points send their messages to: the scrolled group, the level frame
// template (frame, preview icon, number, tick, best time), the arrows, the title and the page point template; the
// shop (InSceneShop): the bank, the award's glow, the two panel switches, the decor and bonus panels of four buttons, the
// twelve trophies (description and count) and the decor items in their containers; the popup that buys.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example {
    public static partial class Scenes {
        static partial void RegisterOffice() {
            SceneManager.Register("ScreenOffice", Office);
            Resources.RegisterAll("decor_icons", Sprites("decor_icon_", 8));
            Resources.RegisterPrefab("WindowUpgradePopup", go => {
                WUpgradePopup w = Window<WUpgradePopup>(go, out Transform box);
                Set(w, "Title", UIText("Title", box, 0, 150));
                Set(w, "Price", UIText("Price", box, 0, 30));
                Set(w, "ButtonBuy", UIButton("ButtonBuy", box, -150, -170, w.Buy));
                UIButton("ButtonCancel", box, 150, -170, w.Continue);
            });
        }

        static void Office() {
            SceneCamera();
            Events();
            GameObject screen = Obj("ScreenOffice", null, 0, 0, typeof(ScreenOffice));
            ScreenOffice office = screen.GetComponent<ScreenOffice>();
            Set(office, "MusicTracks", new string[0]);
            Set(office, "UnloadAfterForward", false);      // the office stays beneath the painter
            SpriteButton exit = Clickable(SpriteObj("button_exit_office", screen.transform, 5.63f, 3.3f), 0.6f).AddComponent<SpriteButton>();
            exit.sprites = new Sprite[0];
            exit.onUp = "Close";
            exit.parent = screen;

            GameObject stuff = Obj("StuffFree", null, 0, 0, typeof(InSceneFree));
            InSceneFree free = stuff.GetComponent<InSceneFree>();
            Set(office, "StuffFree", stuff);
            Set(free, "SceneParent", office);
            Set(free, "ScrollGroup", Obj("ScrollGroup", stuff.transform));
            Set(free, "LabelTitle", TextObj("title", stuff.transform, 0, 3.3f).GetComponent<TextMesh>());

            // the level frame: sprites normal and pressed; a locked frame says so
            GameObject frame = Clickable(SpriteObj("level", stuff.transform, 0, 0, "level_frame_0"), 2.3f);
            SpriteButtonFrame b = frame.AddComponent<SpriteButtonFrame>();
            b.sprites = Sprites("level_frame_", 2);
            Set(b, "onUpLocked", "OpenLockedInfo");
            GameObject icon = Obj("icon", frame.transform, 0, 0, typeof(SpriteRenderer));
            icon.transform.localScale = new Vector3(2, 2, 1);
            Set(b, "icon", icon.GetComponent<SpriteRenderer>());
            Set(b, "label", TextObj("label", frame.transform, -0.9f, 1).GetComponent<TextMesh>());
            Set(b, "tick", SpriteObj("tick", frame.transform, 0.9f, 1).GetComponent<SpriteRenderer>());
            Set(b, "time", TextObj("time", frame.transform, 0, -1.05f).GetComponent<TextMesh>());
            Set(free, "LevelButton", b);

            foreach (string side in new[] { "left", "right" }) {
                PaintButtonExt arrow = Clickable(SpriteObj("arrow_" + side, stuff.transform, side == "left" ? -6 : 6, -0.1f), 0.8f).AddComponent<PaintButtonExt>();
                arrow.sprites = Sprites("arrow_" + side + "_", 4);
                arrow.onUp = side == "left" ? "ShiftLeft" : "ShiftRight";
                Set(free, side == "left" ? "ArrowLeft" : "ArrowRight", arrow);
            }

            GameObject point = SpriteObj("point", stuff.transform, 0, -3.2f, "point_0");
            point.AddComponent<CircleCollider2D>().radius = 0.15f;
            Set(point.AddComponent<PaintPoint>(), "Sprites", Sprites("point_", 2));
            Set(free, "ButtonPoint", point.GetComponent<PaintPoint>());
            Shop();
        }

        static void Shop() {
            GameObject shop = Obj("ShopOffice", null, 0, 0, typeof(InSceneShop));
            InSceneShop s = shop.GetComponent<InSceneShop>();
            s.IconsBonuses = Sprites("bonus_", 12);
            Set(s, "Bank", TextObj("Bank", shop.transform, -6, 3.3f).GetComponent<TextMesh>());
            GameObject award = SpriteObj("Award", shop.transform, 0, 0, "award");
            award.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
            Set(s, "Award", award);

            // the switches (base, icon, light, dark, attention) show the bonus or the decor panel
            SpriteButtonMulti[] switches = new SpriteButtonMulti[2];
            string[] panels = { "buffs", "decor" };
            for (int i = 0; i < 2; i++) {
                GameObject b = Clickable(SpriteObj("switch_" + panels[i], shop.transform, -6.3f + 0.8f * i, -3.2f, "switch_back"), 0.7f);
                foreach (string part in new[] { "icon", "light", "dark", "attn" }) SpriteObj(part, b.transform, 0, 0, "switch_" + part);
                switches[i] = b.AddComponent<SpriteButtonMulti>();
                Set(switches[i], "Icons", Sprites("switch_" + panels[i] + "_", 2));
                switches[i].parent = shop;
                switches[i].onUp = i == 0 ? "ShowBuffsIcons" : "ShowDecorIcons";
            }
            Set(s, "SwitchButtons", switches);

            // the panels' buttons (base, icon, light, dark): the decor panel shown, the bonus panel below the screen
            foreach (string panel in panels) {
                Transform p = Obj("buttons_panel_" + panel, shop.transform, 0, panel == "decor" ? -3 : -4.5f).transform;
                for (int i = 0; i < 4; i++) {
                    GameObject b = Clickable(SpriteObj(panel + i, p, 3 + 0.8f * i, 0, "upgrade_back"), 0.7f);
                    Obj("icon", b.transform, 0, 0, typeof(SpriteRenderer));
                    SpriteObj("light", b.transform, 0, 0, "upgrade_light");
                    SpriteObj("dark", b.transform, 0, 0, "upgrade_dark");
                    b.AddComponent<SpriteButtonUpgrade>();
                }
            }

            // the trophies in a row above the frames: closed and open sprites, the description (shown on hover), the count
            Transform trophies = Obj("Trophy", shop.transform, 0, 2.8f).transform;
            for (int i = 0; i < 12; i++) {
                GameObject t = Clickable(SpriteObj("trophy_" + i, trophies, -4.95f + 0.9f * i, 0, "trophy_" + i + "_0"), 0.6f);
                GameObject desc = SpriteObj("desc", t.transform, 0, 0, "trophy_desc");
                TextObj("text", desc.transform, 0, 0);
                desc.SetActive(false);
                TextObj("count", t.transform, 0, -0.4f);
                Trophy tr = t.AddComponent<Trophy>();
                tr.sprites = Sprites("trophy_" + i + "_", 2);
                Set(tr, "Desc", desc.GetComponent<SpriteRenderer>());
            }

            // the decor items at the sides, each in its container (shown when bought)
            Transform decor = Obj("Decor", shop.transform).transform;
            for (int i = 0; i < 8; i++) {
                Transform c = Obj("decor_" + i, decor, i < 4 ? -6.3f : 6.3f, new[] { 2, 1.2f, -1, -1.8f }[i % 4]).transform;
                Clickable(SpriteObj("item", c, 0, 0, "decor_" + i), 0.6f).AddComponent<Decor>();
            }
        }
    }
}
