// The main screen: the player's name, the buttons to the office (by numbers or free), the map, the credits, the
// settings and out of the game, and the picture that paints itself (MainCanvas) beside its static copy.
using Evberio.Painting;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example {
    public static partial class Scenes {
        static partial void RegisterMain() { SceneManager.Register("ScreenMain", MainScreen); }

        static void MainScreen() {
            SceneCamera();
            Events();
            ScreenMain main = Obj("ScreenMain", null, 0, 0, typeof(ScreenMain)).GetComponent<ScreenMain>();
            Set(main, "MusicTracks", new[] { "music_main" });
            foreach (bool still in new[] { false, true }) {
                GameObject pic = Obj(still ? "PictureStatic" : "Picture", main.transform, still ? 3.5f : -3.5f, 0.5f, typeof(MainCanvas));
                Set(pic.GetComponent<MainCanvas>(), "Static", still);
                Obj("Image", pic.transform, 0, 0, typeof(SpriteRenderer)).transform.localScale = new Vector3(8, 8, 1);
            }
            Transform ui = UI("Canvas", main.transform, 0, 0, 1366, 768, typeof(Canvas)).transform;
            ui.localScale = new Vector3(0.01f, 0.01f, 1);
            Set(main, "Player", UIText("Player", ui, 0, 330));
            UIButton("ButtonOffice", ui, -450, -300, main.OpenOffice);
            UIButton("ButtonFree", ui, -450, -200, main.OpenOfficeFree);
            UIButton("ButtonMap", ui, -150, -300, main.OpenMap);
            UIButton("ButtonCredits", ui, 150, -300, main.OpenCredits);
            UIButton("ButtonSettings", ui, 450, -300, main.OpenSettings);
            UIButton("ButtonQuit", ui, 560, 330, main.Quit);
        }
    }
}
