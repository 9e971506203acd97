// The painter (ScreenPainter) on level 1: 96x96 pixels at zoom 7.92 from (-1.2, 0); its areas 1 green, 2 and 4 blue,
// 3 red, 5 yellow, hit at their numbers' places; the colour buttons from (4.79, 1.9), 0.56 apart.
using System;
using System.IO;
using Evberio.Painting;
using Example;
using SaveGameFree;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests {
    public class PainterTests : IDisposable {
        /// <summary>
        /// Indexed by area number less one: Paint(3) clicks Area[2], (-1.2, 0).
        /// </summary>
        static readonly Vector2[] Area = { new Vector2(-3.4f, -2.2f), new Vector2(-3.4f, 2.1f), new Vector2(-1.2f, 0), new Vector2(0.9f, -2.2f), new Vector2(0.9f, 2.2f) };

        // the mode back as at a start, for the other screens' tests
        public void Dispose() { PaintManager.IsPaintByNumbers = true; }

        /// <summary>
        /// A new empty folder each call, so the test starts with no saved player data and can read
        /// back only what it wrote.
        /// </summary>
        static string Saves() {
            string d = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        // a copy of the data folder with the level editor's file
        static string EditData() {
            string d = TestHost.CopyData();
            File.WriteAllText(Path.Combine(d, ".masteredit"), "");
            return d;
        }

        // level 1 as the scene opens it on its own
        static void Start(bool _numbers, string _data = null, string _saves = null) {
            PaintManager.IsPaintByNumbers = _numbers;
            TestHost.Start("ScreenPainter", _data, _saves);
        }

        /// <summary>
        /// Clicks in the order given; a click fills its area only when that area's colour is the
        /// current one, as AClickWithAnotherColourFillsNothing shows.
        /// </summary>
        static void Paint(params int[] _areas) {
            foreach (int a in _areas) Host.Click(Area[a - 1].x, Area[a - 1].y);
        }

        static AreaData A(int _area) { return PaintCanvas.Self.Areas[_area - 1]; }
        static string Exported(string _saves, string _file) { return File.ReadAllText(Path.Combine(_saves, _file)); }

        [Fact]
        public void APictureByNumbersEndsInTheSummaryWithItsTimeAndAreasSaved() {
            SaveData player = new SaveData(0, "Painter");
            Start(true);
            // Set after Start, because TestHost.Start sets Reg.PlayerData to null.
            Reg.PlayerData = player;
            Saver.InitializeDefault();
            Assert.True(A(1).number.gameObject.activeSelf);
            Host.Press("button_hint");
            Assert.NotNull(Host.Find<FlyingTokenTrail>("TokenTrail"));
            Host.Wait(2);
            Paint(1);
            Assert.False(A(1).number.gameObject.activeSelf);
            // After area 1 its colour button counts as complete and the current colour moves on to
            // area 2's; one of five areas is filled, 1 / 5 = 20%.
            Assert.True(PaintManager.Self.ColorButtons[0].IsComplete());
            Assert.Equal(A(2).color, PaintCanvas.Self.CurrentColor);
            Assert.Equal("20%", PaintUI.Self.ProgressAll.displayText.text);
            Paint(2, 4, 3, 5);
            Host.Wait(0.5f);
            Assert.NotNull(Host.Find<WSummary>("WindowSummary(Clone)"));

            // opened again, as the office opens it: painted, and the summary comes back
            SceneManager.UnloadSceneAsync("ScreenPainter");
            Host.Frame();
            SceneManager.LoadSceneAsync("ScreenPainter", LoadSceneMode.Additive);
            Host.Wait(0.6f);
            Assert.True(A(5).filled);
            Assert.NotNull(Host.Find<WSummary>("WindowSummary(Clone)"));
            // The save keeps the areas in the order they were filled, 1, 2, 4, 3, 5, and the
            // record 1 of a level painted but not yet shown by the office.
            SaveData save = Saver.Load<SaveData>("save0");
            Assert.Equal(new[] { 1, 2, 4, 3, 5 }, save.FilledAreas[0].List);
            Assert.Equal(2, save.LevelTime[0]);
            Assert.Equal(1, save.LevelData[0]);
        }

        [Fact]
        public void AFreePaintingIsWrittenOnLeavingAndReadBack() {
            string saves = Saves();
            Start(false, null, saves);
            // Free painting has no numbered colour buttons, so no object named 1 is found.
            Assert.Null(Host.Find<PaintButtonColor>("1"));
            Host.Click(5.08f, -0.1f);           // the picker at a quarter of its width, half its height
            Paint(3);
            Color32 green = new Color32(128, 255, 0, 255);
            // Cast to Color32 so the comparison is on byte channels, not on Color's floats.
            Assert.Equal(green, (Color32)A(3).color);
            Host.Press("button_menu");
            Host.Wait(0.5f);
            Host.Press("ButtonExit");           // leaving the level: the office comes
            Host.Wait(0.5f);

            // Starting again over the same saves folder reads the painting back: area 3 keeps its
            // green and area 5, never painted, is white.
            Start(false, null, saves);
            Assert.Equal(green, (Color32)A(3).color);
            Assert.Equal(Color.white, A(5).color);
            // With the dropper, clicking area 3 takes its colour into the picker, and the next
            // click paints area 5 with it.
            Host.Press("button_dropper");
            Paint(3, 5);
            Assert.Equal(green, (Color32)PaintUI.Self.Picker.CurrentColor);
            Assert.Equal(green, (Color32)A(5).color);
        }

        [Fact]
        public void TheEditorKeysExportTheLevelMadeFromItsColoursAlone() {
            string data = EditData(), saves = Saves(), levels = Path.Combine(data, "painter", "levels");
            // With the level's 1.xml and 1_0.png deleted from the copy, the scene still finds the
            // five areas, and Q writes both files to the saves folder equal to the shipped ones.
            File.Delete(Path.Combine(levels, "1.xml"));
            File.Delete(Path.Combine(levels, "1_0.png"));
            Start(true, data, saves);
            Assert.Equal(5, PaintCanvas.Self.Areas.Count);
            Host.Key("Q");
            Assert.Equal(File.ReadAllText(Path.Combine(TestHost.Shipped, "painter", "levels", "1.xml")), Exported(saves, "1.xml"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(TestHost.Shipped, "painter", "levels", "1_0.png")), File.ReadAllBytes(Path.Combine(saves, "1_0.png")));
            Texture2D lines = new Texture2D(0, 0);
            // Pixel (0, 0) of the exported lines image is black and (20, 20), inside area 1, is
            // clear.
            lines.LoadImage(File.ReadAllBytes(Path.Combine(saves, "1_lines.png")));
            Assert.Equal(Color.black, lines.GetPixel(0, 0));
            Assert.Equal(Color.clear, lines.GetPixel(20, 20));
            Host.Key("P");
            Assert.All(PaintCanvas.Self.Areas, a => Assert.True(a.filled));
        }

        [Fact]
        public void AClickWithAnotherColourFillsNothingAndTheKeysNeedTheEditorFile() {
            string saves = Saves();
            Start(true, null, saves);
            // The current colour starts as area 1's, so a click on area 5 fills nothing.
            Paint(5);
            Assert.False(A(5).filled);
            // The buttons start at x 4.79, 0.56 apart, so 6.47 = 4.79 + 3 * 0.56 is the fourth.
            Host.Click(6.47f, 1.9f);            // the yellow button
            Paint(1);
            Assert.False(A(1).filled);
            Paint(5);
            Assert.True(A(5).filled);
            Assert.Equal(new[] { 5 }, PaintManager.FilledAreas[0].List);
            // The default data folder has no .masteredit, so Q exports nothing.
            Host.Key("Q");
            Assert.False(File.Exists(Path.Combine(saves, "1.xml")));
        }

        [Fact]
        public void QComputesTheNumbersPlacesThatSKeeps() {
            string data = EditData(), saves = Saves();
            string xml = Path.Combine(data, "painter", "levels", "1.xml");
            // Moves area 1's number from (20, 20) to (10, 30) in the copy; S writes these places
            // back unchanged, while Q computes them again as (20, 20) with scale 19.
            File.WriteAllText(xml, File.ReadAllText(xml).Replace("px=\"20\" py=\"20\"", "px=\"10\" py=\"30\""));
            Start(true, data, saves);
            Host.Key("S");
            Assert.Contains("id=\"1\" x=\"2\" y=\"2\" width=\"44\" height=\"44\" px=\"10\" py=\"30\"", Exported(saves, "1.xml"));
            Host.Key("Q");
            Assert.Contains("id=\"1\" x=\"2\" y=\"2\" width=\"44\" height=\"44\" px=\"20\" py=\"20\" scale=\"19\"", Exported(saves, "1.xml"));
            Assert.Equal(new Vector3(-0.28f, -0.28f, 0), A(1).number.transform.localPosition);
        }

        [Fact]
        public void APixelsAreaIsTheAreaOfItsId() {
            Start(true);
            Assert.Equal(1, PaintCanvas.Self.GetAreaData(20, 20).id);
            Assert.Equal(5, PaintCanvas.Self.GetAreaData(74, 75).id);  // the last area
        }

        [Fact]
        public void RestartFromTheInGameWindowClearsThePicture() {
            Start(true);
            Host.Wait(1);
            Paint(1, 2);
            Host.Press("button_menu");
            Host.Wait(0.5f);
            // Restart empties the filled list, shows the numbers again, sets the current colour
            // back to area 1's and zeroes the level's time.
            Host.Press("ButtonRestart");
            Assert.Empty(PaintManager.FilledAreas[0].List);
            Assert.False(A(1).filled);
            Assert.True(A(1).number.gameObject.activeSelf);
            Assert.Equal(A(1).color, PaintCanvas.Self.CurrentColor);
            Assert.Equal(0, Reg.Times[0]);
            Assert.Equal(0, GameTimer.GetTime(true));
        }
    }
}
