// The office (ScreenOffice) with its free levels: the screen (the exit button sends it Close), and StuffFree with
// InSceneFree, the root that the frames, arrows and points send their messages to: the scrolled group, the level frame
// template (frame, preview icon, number, tick, best time), the arrows, the title and the page point template.
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example {
    public static partial class Scenes {
        static partial void RegisterOffice() { SceneManager.Register("ScreenOffice", Office); }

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
        }
    }
}
