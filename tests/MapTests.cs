// The map (ScreenMapTiles): level 1 opened from its frame, won, and the map back with its stars and level 2 open; then
// the rules: locked levels and chapters (and the cheater), the item, dialog and chapter that a level won gives, and
// dialog lines that leave out their character's part or their character.
using System.IO;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    public class MapTests {
        static ScreenMapTiles Map { get { return ScreenMapTiles.Self; } }

        // a click on the map: the text of the window it opened, closed
        static string InfoAfter(float _x, float _y) {
            Host.Click(_x, _y);
            Host.Wait(0.5f);
            // This is null when the click opened no info window. OK is pressed either way.
            string text = Host.Find<WInfo>("WindowInfo(Clone)")?.Text;
            Host.Press("ButtonOK");
            Host.Wait(0.5f);
            return text;
        }

        [Fact]
        public void ALevelOpenedFromItsFrameIsWonAndTheMapIsBackWithItsStars() {
            TestHost.Start("ScreenMap");
            Reg.Help.AddRange(new[] { 0, 1 });   // the level's help pages seen
            // At the start, level 2 shows the lock.
            Assert.Contains("frame_level_2/Icon (3.5, -0.56) sprite=frame_lock", Host.Show("frame_level_2"));
            Host.Click(0, -0.56f);   // level 1's frame
            Host.Wait(0.5f);
            // The map is only hidden while the level plays. ScreenMosaics.Self is null again once
            // the level has closed.
            Assert.False(Map.gameObject.activeSelf);
            for (int i = 0; i < 5; i++) Host.Click(-0.97f + 0.4f * i, 0.12f - 0.4f * i);
            Host.Wait(1);
            Host.Press("ButtonExit");
            Host.Wait(0.5f);

            Assert.True(Map.gameObject.activeSelf && ScreenMosaics.Self == null);
            string level1 = Host.Show("frame_level_1");
            Assert.Contains("Icon (0, -0.46) sprite=icon_0", level1);
            Assert.Contains("Stars/Star3", level1);
            Assert.Contains("Glow", Host.Show("frame_level_2"));
            Assert.Contains("ScreenMap/Point (0, -1.76) sprite=point_3", Host.Show("ScreenMap/Point"));
            Assert.Contains("Chapter2 (-5.4, 3.3) sprite=chapter_0", Host.Show("Chapter2"));
            // Winning level 1 makes level 2 the highest level reached.
            Assert.Equal(2, Reg.LevelMax);
        }

        [Fact]
        public void LockedLevelsAndChaptersSaySoExceptToTheCheater() {
            TestHost.Start("ScreenMap");
            Assert.Equal("Finish the previous picture to open this one", InfoAfter(3.5f, -0.56f));   // level 2's frame
            Assert.Equal("Finish the previous picture to open this one", InfoAfter(3.5f, -1.76f));   // its point
            Assert.Equal("Finish the previous chapter to open this one", InfoAfter(-5.4f, 3.3f));   // chapter 2
            // Any name other than Cheater leaves the cheat key without effect.
            Reg.PlayerName = "Ann";
            Host.Key("LeftShift+LeftControl+F1");
            Assert.False(Map.Cheater);
            Reg.PlayerName = "Cheater";
            Host.Key("LeftShift+LeftControl+F1");
            Host.Click(3.5f, -0.56f);
            Host.Wait(0.5f);
            // Matrix_X of 10 is level 2's width, which shows the locked level opened for the
            // cheater.
            Assert.Equal((2, 10), (Reg.LevelCurrent, Reg.Matrix_X));   // level 2 (10x5) is on
        }

        [Fact]
        public void ALevelWonFirstGivesItsChaptersItemAndDialogAndOpensTheNextChapter() {
            TestHost.Start("ScreenMap");
            // The state of a first win is set directly, and the map's after-level step is called
            // without playing.
            Reg.LevelData[0] = 3; Reg.LevelMax = 2;   // level 1 (Reg.LevelCurrent) just won
            Map.AfterLevel();
            Assert.Equal(new[] { 1 }, Reg.Items);
            Assert.Contains("sprite=item_1", Host.Show("ItemCase/Item"));
            Host.Wait(1.1f);
            Assert.Equal("The first picture is done!", Host.Find<Text>("Reply").text);
            Host.Click(0, 0);   // a click on the dialog: the next line, by the other character
            Assert.Equal("Take this key: it opens the next chapter.", Host.Find<Text>("Reply").text);
            Assert.Contains("Char2/part1", Host.Show("WindowDialog"));
            Host.Click(0, 0);
            Host.Wait(1.5f);
            Assert.Null(Host.Find<WDialog>("WindowDialog(Clone)"));
            Assert.Null(Host.Find<ItemCase>("ItemCase"));   // flown to the case and gone

            Host.Click(4.9f, -2);   // the case: the item found, its description under the pointer
            Host.Wait(0.5f);
            Assert.True(Host.Find<Image>("Item1") != null && Host.Find<Image>("Item2") == null);
            Host.Mouse(-1.5f, 0.4f);
            // The description shows while the pointer is over the item.
            Assert.Equal("The key of the second chapter", Host.Find<Text>("Text").text);
            Host.Press("ButtonOK");
            Host.Wait(0.5f);
            Host.Click(-5.4f, 3.3f);   // chapter 2, open now: the view moves to its first level
            Host.Wait(1.2f);
            // The camera moves to x 3.5, which is the x of level 2's frame.
            Assert.Equal(3.5f, Camera.main.transform.position.x, 2);
        }

        [Fact]
        public void ADialogLineMayLeaveOutItsCharactersPartOrItsCharacter() {
            string data = TestHost.CopyData(), loc = Path.Combine(data, "loc", "strings.txt");
            // The first line's (1.0) is shortened to (1) and the second line's (2.1) is removed.
            // The replies must still read the same.
            File.WriteAllText(loc, File.ReadAllText(loc).Replace("(1.0)The first", "(1)The first").Replace("(2.1)Take", "Take"));
            TestHost.Start("ScreenMap", data);
            Reg.LevelData[0] = 3; Reg.LevelMax = 2;
            Map.AfterLevel();
            Host.Wait(1.1f);
            Assert.Equal("The first picture is done!", Host.Find<Text>("Reply").text);
            Host.Click(0, 0);
            Assert.Equal("Take this key: it opens the next chapter.", Host.Find<Text>("Reply").text);
        }
    }
}
