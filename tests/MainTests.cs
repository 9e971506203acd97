/*
 * Drives the main screen end to end: creating and renaming profiles, saving on leaving and loading
 * on a fresh start, the settings window, the help pages, the info window's text fit, the animated
 * picture, the office's free and by-numbers painting, and a level won from the map. Tests that
 * check saving pass a directory from Saves, then call TestHost.Start again on that same path to
 * see what was written. xUnit builds one instance per test and calls Dispose after each, which
 * puts the shared statics back.
 */
using System;
using System.IO;
using Evberio.Painting;
using Evberio.Scripts;
using Example;
using SaveGameFree;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    public class MainTests : IDisposable {
        // the game's statics back as at a start, for the other screens' tests
        public void Dispose() {
            new SaveData(0, "Cheater");
            // The player name goes back to Cheater, the profile and filled areas to null, and
            // painting by numbers on, so a test that changed them leaves nothing behind for the
            // next.
            Reg.PlayerName = "Cheater"; Reg.PlayerData = null; PaintManager.FilledAreas = null; PaintManager.IsPaintByNumbers = true;
        }

        /// <summary>
        /// A new 32-digit GUID per call gives each test its own save directory under the temp
        /// folder, so no test reads another's saves.
        /// </summary>
        static string Saves() { return Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")); }

        // the first run: the profile window takes the name
        static void NewPlayer(string _name) {
            // The waits before and after let the profile window open and then close before the
            // caller goes on.
            Host.Wait(0.5f);
            Host.Type("Editor", _name);
            Host.Press("ButtonOK");
            Host.Wait(0.5f);
        }

        /// <summary>
        /// The tests read it as 0.5 while the profile window is up and as 1 after it closes.
        /// </summary>
        static float Opacity() { return Camera.main.GetComponent<CameraScene>().opacity; }

        [Fact]
        public void FirstRunCreatesAndLoadsAProfile() {
            TestHost.Start("ScreenMain");
            Host.Wait(0.5f);
            Assert.Equal(0.5f, Opacity());
            // OK stays disabled until a name is typed into the empty field.
            Assert.False(Host.Find<Button>("ButtonOK").interactable);
            Host.Type("Editor", "Anna");
            Assert.False(Host.Find<Text>("Placeholder").enabled);   // the name typed shows alone
            Assert.True(Host.Press("ButtonOK"));
            Assert.Equal("snd_click", Reg.AudioSound.lastPlayed.name);
            Host.Wait(0.5f);
            Assert.Null(Host.Find<WEdit>("WindowEdit(Clone)"));
            Assert.Equal(1f, Opacity());
            Assert.Equal("Player: Anna", Host.Find<Text>("Player").text);
            Assert.Equal("Anna", Saver.Load<SaveData>("save0").PlayerName);
            Host.Press("ButtonQuit");
            Host.Wait(0.5f);
            Assert.Equal("Quit the game?", Host.Find<Text>("Message").text);
            Host.Press("ButtonOK");
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void LeavingTheScreenSavesALevelThatLoadsWithTheProfile() {
            string saves = Saves();
            TestHost.Start("ScreenMain", null, saves);
            // ScreenOffice is registered to build a marker object, so the scene change shows as
            // OfficeLoaded without the real office loading.
            SceneManager.Register("ScreenOffice", () => new GameObject("OfficeLoaded"));
            NewPlayer("Anna");
            Reg.LevelData[4] = 3; Reg.Times[4] = 95; Reg.LevelMax = 6; Reg.Help.Add(1);
            PaintManager.FilledAreas[5].List.Add(2);
            Host.Press("ButtonOffice");
            Host.Wait(0.5f);
            Assert.NotNull(GameObject.Find("OfficeLoaded"));
            Assert.Null(GameObject.Find("ScreenMain"));

            // A second start on the same directory loads the profile written when the screen was
            // left; the LevelMax of 6 set before leaving comes back as LevelCurrent 6.
            TestHost.Start("ScreenMain", null, saves);
            Assert.Equal("Anna", Reg.PlayerName);
            Assert.Equal(3, Reg.LevelData[4]);
            Assert.Equal(95, Reg.Times[4]);
            Assert.Equal(6, Reg.LevelCurrent);
            Assert.Equal(new[] { 1 }, Reg.Help);
            Assert.Equal(new[] { 2 }, PaintManager.FilledAreas[5].List);
        }

        [Fact]
        public void ASettingIsKeptWithThePlayer() {
            string saves = Saves();
            TestHost.Start("ScreenMain", null, saves);
            NewPlayer("Anna");
            Host.Press("ButtonSettings");
            Host.Wait(0.5f);
            Assert.Equal(Reg.VSound, Host.Find<Slider>("SliderSound").value);
            Host.Click(2.25f, 1);            // three quarters along the sound slider
            Assert.Equal(0.75f, Reg.VSound, 2);
            Assert.Equal(Reg.VSound, Reg.AudioSound.volume);
            Assert.Equal("snd_token", Reg.AudioSound.lastPlayed.name);
            Host.Click(0.4f, -0.8f);         // the system cursor
            Assert.True(Reg.SystemCursor);
            Host.Press("ButtonOK");
            Host.Wait(0.5f);
            Assert.True(Reg.wPause == null);

            // The statics are overwritten before the restart, so the 0.7 to 0.8 volume and the
            // cursor flag checked after it can only come from the saved settings.
            Reg.VolumeSound = 0.5f; Reg.SystemCursor = false;
            TestHost.Start("ScreenMain", null, saves);
            Assert.InRange(Reg.VolumeSound, 0.7f, 0.8f);
            Assert.True(Reg.SystemCursor);
        }

        [Fact]
        public void TheHelpTurnsItsPagesAndShowsEachOnce() {
            TestHost.Start("ScreenMain");
            NewPlayer("Anna");
            ScreenMain.Self.StartCoroutine(ScreenMain.Self.ShowHelp(0, 0));
            Host.Wait(0.5f);
            Assert.Equal("How to play", Host.Find<Text>("Label0").text);
            Assert.False(Host.Find<Button>("ButtonLeft").interactable);
            Host.Press("ButtonRight");
            Host.Wait(0.6f);
            Assert.Null(GameObject.Find("Page0"));
            // One page turned moves the strip to x -13.66, and the first page is then gone from
            // the scene.
            Assert.Equal(-13.66f, GameObject.Find("Pages").transform.position.x, 2);
            Host.Press("ButtonRight");
            Host.Wait(0.6f);
            Assert.False(Host.Find<Button>("ButtonRight").interactable);
            Assert.Equal("Drag each block onto the nest.", Host.Find<Text>("Label18").text);
            Host.Click(6, 3);   // on the window, off its page
            Host.Wait(0.5f);
            Assert.Null(GameObject.Find("Pages"));
            // Asked again with the same arguments, the help builds no pages within a frame,
            // because a page already seen is not shown twice.
            ScreenMain.Self.StartCoroutine(ScreenMain.Self.ShowHelp(0, 0));
            Host.Frame();
            Assert.Null(GameObject.Find("Pages"));
        }

        [Fact]
        public void TheProfileWindowCutsSymbolsRefusesATakenNameAndTheNewestLoads() {
            string saves = Saves();
            TestHost.Start("ScreenMain", null, saves);
            NewPlayer("Anna");
            // A second profile window, opened over an existing profile; Cancel is live here,
            // unlike on the first run.
            UnityEngine.Object.Instantiate(Resources.Load<WEdit>("WindowEdit"));
            Host.Wait(0.5f);
            Assert.True(Host.Find<Button>("ButtonCancel").interactable);
            Host.Type("Editor", "Anna");
            Assert.False(Host.Find<Button>("ButtonOK").interactable);
            Assert.True(Host.Find<Text>("Comment").enabled);
            // The field goes from Anna to Anna1: of the typed "#. 1" only the digit is kept, and
            // once the name is no longer taken the comment hides.
            Host.Type("Editor", "#. 1");
            Assert.Equal("Anna1", Host.Find<InputField>("Editor").text);
            Assert.False(Host.Find<Text>("Comment").enabled);
            Host.Press("ButtonOK");
            Assert.Equal("Player: Anna1", Host.Find<Text>("Player").text);

            TestHost.Start("ScreenMain", null, saves);
            // The restart loads profile number 1, the one created second.
            Assert.Equal(1, Reg.PlayerNum);
            Assert.Equal("Player: Anna1", Host.Find<Text>("Player").text);
        }

        [Fact]
        public void AnInfoTextShrinksToFit() {
            TestHost.Start("ScreenMain");
            WInfo w = UnityEngine.Object.Instantiate(Resources.Load<WInfo>("WindowInfo"));
            // 3000 characters force the font down to size 13 or less, with the text's preferred
            // height inside its rect.
            w.Text = new string('x', 3000);
            Text t = Host.Find<Text>("Message");
            Assert.InRange(t.fontSize, 1, 13);
            Assert.True(t.preferredHeight <= t.rectTransform.rect.height);
        }

        [Fact]
        public void ThePictureFillsItsAreasThenStartsOver() {
            TestHost.Start("ScreenMain");
            Texture2D tex = GameObject.Find("Picture").GetComponentInChildren<SpriteRenderer>().sprite.texture;
            Color32 white = new Color32(255, 255, 255, 255), blue = new Color32(0x40, 0x60, 0xE0, 255);
            Assert.Equal(white, (Color32)tex.GetPixel(5, 5));
            Host.Wait(0.3f);
            Assert.Equal(blue, (Color32)tex.GetPixel(5, 5));
            Assert.Equal(new Color32(0x40, 0xA0, 0x40, 255), (Color32)tex.GetPixel(25, 25));
            Assert.Equal(new Color32(0, 0, 0, 255), (Color32)tex.GetPixel(15, 5));
            float t = 0;
            // Frames are stepped and their time summed until pixel (5, 5) is white again, capped
            // at 7 s. A picture that never starts over leaves t at 7 or more and fails the range
            // check below.
            for (; t < 7 && !white.Equals((Color32)tex.GetPixel(5, 5)); t += PlayerLoop.FrameStep) Host.Frame();
            Assert.InRange(t, 3.9f, 6.3f);
            SpriteRenderer still = GameObject.Find("PictureStatic").GetComponentInChildren<SpriteRenderer>();
            Assert.Equal(blue, (Color32)still.sprite.texture.GetPixel(5, 5));
            Assert.Equal(new Color32(160, 160, 160, 255), (Color32)still.color);
        }

        [Fact]
        public void TheFreeButtonOpensTheOfficeInFreePaintingAndTheOfficeButtonByNumbers() {
            TestHost.Start("ScreenMain", null, Saves());
            NewPlayer("Anna");
            Host.Press("ButtonFree");
            Host.Wait(1.5f);
            Assert.Equal(Loc.GetString("FREE_INFO"), Host.Find<Text>("Message").text);
            Host.Press("ButtonOK");
            Host.Click(-3.84f, 1.25f);          // the first frame opens the painter over the office
            Host.Wait(1);
            Assert.NotNull(Host.Find<ColorPicker>("Picker"));
            Assert.Null(Host.Find<Button>("button_hint"));
            Color32 green = new Color32(128, 255, 0, 255), blue = new Color32(2, 0, 255, 255);
            // Each pair clicks a colour on the right and then an area on the left; areas 0 and 1
            // end up green and blue, as checked after Restart.
            Host.Click(5.08f, -0.1f); Host.Click(-3.4f, -2.2f);
            Host.Click(6f, -0.1f); Host.Click(-3.4f, 2.1f);
            Host.Press("button_menu");
            Host.Wait(0.5f);
            Host.Press("ButtonExit");           // saved on leaving
            Host.Wait(1);
            Host.Click(5.63f, 3.3f);
            Host.Wait(1.5f);
            Host.Press("ButtonFree");
            Host.Wait(1.5f);
            // The free-painting info shows only on the first visit.
            Assert.Null(Host.Find<Text>("Message"));
            Color32[] preview = GameObject.Find("level_0").transform.Find("icon").GetComponent<SpriteRenderer>().sprite.texture.GetPixels32();
            Assert.Contains(green, preview);
            Assert.Contains(blue, preview);
            Host.Click(-3.84f, 1.25f);
            Host.Wait(1);
            Host.Click(-1.2f, 0);               // not saved: Restart takes it back
            Host.Press("button_menu");
            Host.Wait(0.5f);
            Host.Press("ButtonRestart");
            Host.Wait(0.5f);
            // Restart keeps areas 0 and 1, saved on the exit above, and returns only area 2,
            // painted since then, to white.
            Assert.Equal(Color.white, PaintCanvas.Self.Areas[2].color);
            Assert.Equal(green, (Color32)PaintCanvas.Self.Areas[0].color);
            Assert.Equal(blue, (Color32)PaintCanvas.Self.Areas[1].color);
            Host.Press("button_menu");
            Host.Wait(0.5f);
            Host.Press("ButtonExit");
            Host.Wait(1);
            Host.Click(5.63f, 3.3f);
            Host.Wait(1.5f);
            Host.Press("ButtonOffice");
            Host.Wait(1.5f);
            // The office button switches painting back to by numbers.
            Assert.True(PaintManager.IsPaintByNumbers);
        }

        [Fact]
        public void AfterAnOfficeVisitTheMapRecordsALevelWon() {
            TestHost.Start("ScreenMain", null, Saves());
            NewPlayer("Anna");
            Host.Press("ButtonOffice");
            Host.Wait(1.5f);
            Host.Click(5.63f, 3.3f);            // the office's exit
            Host.Wait(1.5f);
            Host.Press("ButtonMap");
            Host.Wait(1.5f);
            Host.Click(0, -0.56f);              // level 1, won
            Host.Wait(0.5f);
            // The five diagonal cells of level 1 win it; the map then records 3 stars for it.
            for (int i = 0; i < 5; i++) Host.Click(-0.97f + 0.4f * i, 0.12f - 0.4f * i);
            Host.Wait(1);
            Host.Press("ButtonExit");
            Host.Wait(1.2f);
            Assert.Equal(3, Reg.LevelData[0]);
            Assert.Contains("Glow", Host.Show("frame_level_2"));
        }
    }
}
