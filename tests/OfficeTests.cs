// The office's free levels (ScreenOffice): frames of page 0 at x -3.84, -1.28, 1.28, 3.84 and y 1.25, -1.45, pages
// 13.66 apart, points from (-2, -3.2) 0.5 apart; level 1 painted as in PainterTests, its previews' areas 1 (20, 20),
// 2 (20, 74), 3 (47, 47), 5 (74, 75).
using System;
using System.IO;
using Evberio.Painting;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    /// <summary>
    /// xUnit disposes each test's instance after the test; with parallel runs off in TestHost's
    /// assembly attribute, this puts IsPaintByNumbers back to true before the next test starts.
    /// </summary>
    public class OfficeTests : IDisposable {
        static readonly Color32 Green = new Color32(155, 197, 61, 255), Blue = new Color32(91, 192, 235, 255);
        static readonly Color32 GreyYellow = new Color32(255, 233, 187, 255);

        public void Dispose() { PaintManager.IsPaintByNumbers = true; }

        static Transform Frame(int _level) { return GameObject.Find("level_" + _level).transform; }
        static bool Ticked(int _level) { return Frame(_level).Find("tick").GetComponent<SpriteRenderer>().enabled; }
        /// <summary>
        /// Reads the pixel from the icon sprite's texture itself, so a test checks the colours the
        /// office wrote into the preview.
        /// </summary>
        static Color32 Preview(int _level, int _x, int _y) { return Frame(_level).Find("icon").GetComponent<SpriteRenderer>().sprite.texture.GetPixel(_x, _y); }
        static float Scrolled { get { return GameObject.Find("ScrollGroup").transform.position.x; } }
        /// <summary>
        /// The null-conditional gives null when no Text named Message is found, so
        /// Assert.Null(Message) means no popup is up.
        /// </summary>
        static string Message { get { return Host.Find<Text>("Message")?.text; } }

        static void Start(string _data = null, string _saves = null) {
            TestHost.Start("ScreenOffice", _data, _saves);
            Host.Wait(1);
        }

        /// <summary>
        /// After the click the painter scene is loaded next to the office, which the tests see as
        /// SceneManager.sceneCount 2; the one-second wait lets that happen before any assert.
        /// </summary>
        static void Open(float _x, float _y) {
            Host.Click(_x, _y);
            Host.Wait(1);
        }

        /// <summary>
        /// Leaves a level through its in-game menu: the half-second wait lets the window with
        /// ButtonExit open before it is pressed.
        /// </summary>
        static void Leave() {
            Host.Press("button_menu");
            Host.Wait(0.5f);
            Host.Press("ButtonExit");
            Host.Wait(1);
        }

        [Fact]
        public void ALevelOpenedFromItsFrameAndPaintedBringsTheOfficeBackWithTheFrameTicked() {
            Start();
            Assert.False(Ticked(0));
            Assert.Equal(GreyYellow, Preview(0, 74, 75));
            Open(-3.84f, 1.25f);
            Assert.Equal(2, SceneManager.sceneCount);
            Assert.Equal(0, Reg.LevelCurrent);
            // These are PainterTests' Area points in the order 1, 2, 4, 3, 5, the order
            // PainterTests paints the level in, so each click falls on the area whose colour is
            // current.
            foreach (Vector2 a in new[] { new Vector2(-3.4f, -2.2f), new Vector2(-3.4f, 2.1f), new Vector2(0.9f, -2.2f), new Vector2(-1.2f, 0), new Vector2(0.9f, 2.2f) })
                Host.Click(a.x, a.y);
            Host.Wait(1);
            Assert.Equal(1, Reg.LevelData[0]);
            Host.Press("ButtonExit");
            Host.Wait(1);
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.True(Ticked(0));
            Assert.Equal(2, Reg.LevelData[0]);              // the tick's effect is shown once
            Assert.Equal("0:01", Frame(0).Find("time").GetComponent<TextMesh>().text);
            Assert.Equal(new Color32(253, 231, 76, 255), Preview(0, 74, 75));
            Assert.False(Ticked(1));
            Open(-1.28f, 1.25f);                           // the frames work again
            Assert.Equal(1, Reg.LevelCurrent);
        }

        [Fact]
        public void PagesPastTheFirstUnfinishedOneAreLockedAndItsLastLevelScrollsToTheNext() {
            string data = TestHost.CopyData();
            File.WriteAllText(Path.Combine(data, ".mastercheat"), "");
            Start(data);
            Host.Click(-1.5f, -3.2f);                      // the second page's point
            Assert.Equal(-13.66f, Scrolled, 3);
            Host.Click(-3.84f, 1.25f);
            Host.Wait(0.5f);
            // Level 8, the second page's first frame, is locked while page 0 is unfinished: the
            // popup says LEVEL_LOCKED and no painter scene is added.
            Assert.Equal(Loc.GetString("LEVEL_LOCKED"), Message);
            Assert.Equal(1, SceneManager.sceneCount);
            Host.Press("ButtonOK");
            Host.Wait(0.5f);

            // a record for each level of the first page but the last: a level counts, a painted level not yet shown is 1
            for (int i = 0; i < 7; i++) Reg.LevelData[i] = 2;
            // With seven of the page's eight levels at 2, PointsOnPage(0, 8) gives (7, 14);
            // finishing the eighth below raises both parts by one, to (8, 15).
            Assert.Equal((7, 14), (InSceneFree.PointsOnPage(0, 8).x, InSceneFree.PointsOnPage(0, 8).y));
            // Back on page 0, (3.84, -1.45) is its eighth frame, level 7, the one with no record;
            // the key press after it finishes the level.
            Host.Click(-2, -3.2f);
            Open(3.84f, -1.45f);
            Host.Key("LeftShift+LeftControl+F12");
            Host.Wait(1);
            Assert.Equal((8, 15), (InSceneFree.PointsOnPage(0, 8).x, InSceneFree.PointsOnPage(0, 8).y));
            Host.Press("ButtonExit");
            Host.Wait(1);
            // Leaving the page's last level brings the office back scrolled to the next page,
            // where level 8 now opens without a message.
            Assert.Equal(-13.66f, Scrolled, 3);
            Assert.Equal("point_1", GameObject.Find("point_1").GetComponent<SpriteRenderer>().sprite.name);
            Assert.True(Ticked(7));
            Open(-3.84f, 1.25f);
            Assert.Null(Message);
            Assert.Equal(8, Reg.LevelCurrent);
            Assert.Equal(2, SceneManager.sceneCount);
        }

        [Fact]
        public void ThePreviewColoursThePaintedAreasOverGrey() {
            Start();
            Open(-3.84f, 1.25f);
            Host.Click(-3.4f, -2.2f);
            Host.Click(-3.4f, 2.1f);
            Leave();
            Assert.Equal(Green, Preview(0, 20, 20));
            Assert.Equal(Blue, Preview(0, 20, 74));
            Assert.Equal(GreyYellow, Preview(0, 74, 75));
            Assert.False(Ticked(0));
            Assert.False(Frame(0).Find("time").gameObject.activeSelf);
        }

        [Fact]
        public void FreePaintingSaysFreeInfoOnTheFirstVisitAndPreviewsThePainting() {
            // A fresh saves folder makes this a first visit, so FREE_INFO shows; the second Start
            // over the same folder finds no message.
            string saves = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(saves);
            TestHost.Start("ScreenOffice", null, saves);  // a painter left open by another test goes before the mode changes
            PaintManager.IsPaintByNumbers = false;
            Start(null, saves);
            Assert.Equal(Loc.GetString("FREE_INFO"), Message);
            Host.Press("ButtonOK");
            Host.Wait(0.5f);
            Open(-3.84f, 1.25f);
            Host.Click(5.08f, -0.1f);                      // the picker's green
            Host.Click(-1.2f, 0);
            Leave();
            // The colour the picker gives at that point, the same value PainterTests reads from
            // area 3.
            Color32 green = new Color32(128, 255, 0, 255);
            Assert.Equal(green, Preview(0, 47, 47));
            Assert.NotEqual(Green, Preview(0, 20, 20));

            Start(null, saves);
            Assert.Null(Message);
            Assert.Equal(green, Preview(0, 47, 47));
        }
    }
}
