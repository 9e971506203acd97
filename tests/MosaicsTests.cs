// The colour mosaic game (ScreenMosaics): level 1 (5x5: three red cells, then two green, on the diagonal) played to
// the summary, and the rules on level 2 (10x5: blue, red, green; red first).
using System.IO;
using System.Linq;
using Example;
using SaveGameFree;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests {
    public class MosaicsTests {
        static ScreenMosaics Screen { get { return ScreenMosaics.Self; } }

        // level 1 started on its own; level 2 loaded over a blank scene in the map's place, as the map opens it
        static void Play(int _level, string _player = "Cheater", string _data = null) {
            // Map is registered empty so that level 2 can be loaded additively over it.
            SceneManager.Register("Map", () => { });
            TestHost.Start(_level == 1 ? "ScreenMosaics" : "Map", _data);
            Reg.PlayerData = new SaveData(0, _player);   // a profile to save to, its help pages seen
            Reg.Help.AddRange(new[] { 0, 1 });
            // Level 1 returns before the seed, name and scene are set. A test that needs fixed
            // draws on level 1 must seed them itself before calling Play.
            if (_level == 1) return;
            // The seed is the level number, so level 2 draws the same on every run.
            UnityEngine.Random.InitState(_level);
            Reg.PlayerName = _player;
            Reg.ScenePrev = "ScreenMap";
            Reg.LevelCurrent = _level;
            SceneManager.LoadSceneAsync("ScreenMosaics", LoadSceneMode.Additive);
            Host.Frame();
        }

        static Vector2 At(int _x, int _y) { return new Vector2(Screen.CellsOffX + 0.4f * _x, Screen.CellsOffY - 0.4f * _y); }
        /// <summary>
        /// _b is the mouse button, and button 1 marks a cell empty instead of opening it.
        /// </summary>
        static void Click(int _x, int _y, int _b = 0) { Host.Click(At(_x, _y).x, At(_x, _y).y, _b); }
        static void Mouse(int _x, int _y) { Host.Mouse(At(_x, _y).x, At(_x, _y).y); }
        // a drag along a line, the button released on the frame the pointer comes to its last cell
        static void Chain(int _x1, int _y1, int _x2, int _y2, int _b = 0) {
            Host.Drag(At(_x1, _y1).x, At(_x1, _y1).y, At(_x2, _y2).x, At(_x2, _y2).y, _b);
            Host.Wait(0.5f);
        }

        static Cell Cell(int _x, int _y) {
            // Only objects named Cell(Clone) are taken. First throws if no cell is at (x, y).
            return PlayerLoop.AllObjects().Select(go => go.GetComponent<Cell>()).First(c => c != null && c.name == "Cell(Clone)" && c.x == _x && c.y == _y);
        }
        /// <summary>
        /// The name of the first child's sprite tells the cell's state.
        /// </summary>
        static string Shows(int _x, int _y) { return Cell(_x, _y).transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name; }

        // the shown clues of a column (or a row), nearest the grid first
        static string Clues(int _col, int _row = -1) {
            // Digits are matched by their base x for a column or their base y for a row, within
            // 0.01, then sorted by distance to that line's grid cell. A line with no clues gives
            // an empty string.
            Digit[] d = PlayerLoop.AllObjects().Where(go => go.activeInHierarchy && go.name == "Digit(Clone)").Select(go => go.GetComponent<Digit>())
                .Where(x => _row < 0 ? Mathf.Abs(x.BaseX - At(_col, 0).x) < 0.01f : Mathf.Abs(x.BaseY - At(0, _row).y) < 0.01f).ToArray();
            return string.Join(" ", d.OrderBy(x => ((Vector2)x.transform.position - At(_col < 0 ? 0 : _col, _row < 0 ? 0 : _row)).magnitude).Select(x => x.GetSpriteName()));
        }

        static int Mistakes { get { return Host.Find<MistakeCounter>("Mistakes").GetMistakeCount(); } }
        static WSummary Summary { get { return Host.Find<WSummary>("WindowSummary(Clone)"); } }

        [Fact]
        public void ALevelIsPlayedToTheSummary() {
            Play(1);
            Click(0, 0); Click(1, 1); Click(2, 2);
            Host.Wait(1);   // the third cell's coin flies to the label
            Assert.Equal("10", Host.Find<TextMesh>("Coins").text);
            Assert.Contains("text=\"Colour complete!\"", Host.Show("MessageFlying"));
            Assert.Equal("cells_1_2", Shows(2, 2));
            Click(3, 3); Click(4, 4);
            Host.Wait(0.5f);

            Assert.Equal((3, 10), (Summary.Stars, Summary.Coins));
            Assert.Equal(3, Summary.GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.name.StartsWith("Star") && i.enabled));
            Assert.Equal((10f, 2, 3), (Reg.Coins.x, Reg.LevelMax, Achievement.GetLevelData(0).stars));
            // Winning level 1 raises LevelMax to 2, and this is already written to save0 when the
            // summary shows.
            SaveData saved = Saver.Load<SaveData>("save0");
            Assert.Equal((2, 3), (saved.LevelMax, saved.LevelData[0]));

            Host.Press("ButtonExit");
            Host.Wait(0.5f);
            Assert.True(Screen == null);
        }

        [Fact]
        public void CluesCountTheCurrentColourInColumnsAndRows() {
            Play(2);
            Host.Wait(0.5f);
            // Row 2 holds two red runs of four, column 4 has one red cell, and column 5 has none.
            Assert.Equal("digit_4 digit_4", Clues(-1, 2));
            Assert.Equal("digit_1", Clues(4));
            Assert.Equal("", Clues(5));
            Assert.Equal("cells_1_48", Shows(5, 2));   // a line without the colour is marked empty at once
            Host.Click(-6.2f, 1.95f);   // the green button
            Host.Wait(0.5f);
            Assert.Equal("digit_2 digit_2", Clues(-1, 3));
            Assert.Equal("digit_2", Clues(1));
        }

        [Fact]
        public void AChainOpensOrMarksALine() {
            Play(2);
            Click(4, 2, 1);   // marked empty: no mistake
            Assert.Equal("cells_1_48", Shows(4, 2));
            Chain(0, 2, 9, 2);
            // Cells 4 and 5 of row 2 are not red, so the chain crosses them without opening them
            // or counting a mistake.
            Assert.True(Enumerable.Range(0, 10).All(x => x == 4 || x == 5 || Cell(x, 2).IsOpened));
            Assert.Equal(0, Mistakes);
            Assert.Equal("cells_1_48", Shows(4, 1));   // the finished column 4 waits for its red cell: the rest filled empty
            Click(4, 0);
            Host.Wait(0.5f);
            Assert.Contains("text=\"Colour complete!\"", Host.Show("MessageFlying"));
            Assert.Equal("digit_2", Clues(1));   // green now
        }

        [Fact]
        public void AReleaseEndsTheChainWhereverThePointerGoes() {
            Play(2);
            Mouse(0, 2); Host.Down(); Mouse(2, 2);
            // The button is released with no pointer move, so the release takes effect on the next
            // move.
            Input.SetButton(0, false);
            Mouse(3, 2);   // released as the pointer crosses into the next cell: the chain shown opens
            Host.Wait(0.5f);
            Assert.True(Cell(0, 2).IsOpened && Cell(2, 2).IsOpened && !Cell(3, 2).IsOpened);
            // Host.Mouse takes world coordinates, so (0, -3) is off the field.
            Mouse(9, 0); Host.Down(); Host.Mouse(0, -3); Host.Up();   // released off the field: nothing stays pressed
            Click(8, 0, 1);
            // A right click straight after still marks the cell and no mistake is counted, so no
            // press was left over.
            Assert.Equal(("cells_1_48", 0), (Shows(8, 0), Mistakes));
        }

        [Fact]
        public void ALevelWithAnEmptyLineGetsItsQuestion() {
            string data = TestHost.CopyData();   // level 1 with one cell: its other rows and columns empty
            // There is one colour-3 cell at (0, 0), and every other tile is 1.
            File.WriteAllText(Path.Combine(data, "xml/levels/mosaics/01.tmx"), "<map><layer><data>\n3,1,1,1,1\n"
                + string.Concat(Enumerable.Repeat("1,1,1,1,1\n", 4)) + "</data></layer></map>");
            // The seed is set before Play, because Play does not seed level 1.
            UnityEngine.Random.InitState(1);
            Play(1, _data: data);
            Host.Wait(0.5f);
            Assert.Contains("digit_question", Host.Show("Digit(Clone)"));
        }

        [Fact]
        public void AMessageShowsItsIconBesideTheTextEachTime() {
            Play(2);
            for (int i = 0; i < 3; i++) {
                // The call is made three times so that the reused message is checked as well as
                // the first one.
                Screen.Message(0, 1, "10", true, FlyingMessage.Size.Nrm);   // as a coin's message, the pooled one again
                Transform m = Host.Find<FlyingMessage>("MessageFlying").transform;
                // The icon must sit 0.4 to the left of the text every time.
                Assert.Equal(-0.4, m.GetChild(0).localPosition.x - m.GetChild(1).localPosition.x, 3);
                Host.Wait(2);
            }
        }

        [Fact]
        public void MistakesFlyBottlesAndTheLastOneLosesTheLevel() {
            Play(2);
            // Cells 0 to 3 of row 0 are not red, giving four mistakes.
            foreach (int x in new[] { 0, 1, 2, 3 }) Click(x, 0);
            Host.Wait(0.5f);
            Assert.Equal(4, Mistakes);
            // Each lost bottle ends at exactly x 10.
            Assert.Equal(4, Host.Find<MistakeCounter>("Mistakes").GetComponentsInChildren<SpriteRenderer>().Count(s => s.transform.position.x == 10));
            Assert.Null(Summary);
            // The fifth mistake loses the level.
            Click(8, 0);
            Host.Wait(0.5f);
            Assert.Equal((0, 0), (Summary.Stars, Summary.Coins));
            // A lost level 2 leaves LevelMax at 1 and no stars in its data at index 1.
            Assert.Equal((1, 0), (Reg.LevelMax, Achievement.GetLevelData(1).stars));
        }

        [Fact]
        public void RestartStartsTheLevelOver() {
            Play(2);
            Click(0, 2); Click(0, 0); Click(1, 0);
            Host.Wait(0.5f);   // (1, 0) a mistake: a bottle flies away
            Assert.True(Cell(0, 2).IsOpened);
            Host.Click(6.2f, 3.3f);   // the menu
            Host.Wait(0.5f);
            Host.Press("ButtonRestart");
            Host.Wait(0.5f);
            Assert.False(Cell(0, 2).IsOpened);
            Assert.Equal(("cells_1_0", 0), (Shows(0, 0), Mistakes));
            // Every bottle is fully opaque again.
            Assert.True(Host.Find<MistakeCounter>("Mistakes").GetComponentsInChildren<SpriteRenderer>().All(s => s.color.a == 1));   // the lost bottle is back
            Assert.Null(Host.Find<WIngame>("WindowIngame(Clone)"));
            Host.Click(6.2f, 3.3f);
            Host.Wait(0.5f);
            Host.Press("ButtonContinue");
            Host.Wait(0.5f);
            Click(0, 2);   // the game goes on
            Assert.True(Cell(0, 2).IsOpened);
        }

        [Fact]
        public void CheatKeysAreOnlyForTheCheater() {
            // For player Ann both keys are ignored, so the wrong click counts as a mistake and F2
            // does not win.
            Play(2, "Ann");
            Host.Key("LeftShift+LeftControl+F1");
            Click(0, 0);
            Host.Key("LeftShift+LeftControl+F2");
            Host.Wait(0.5f);
            Assert.Equal(1, Mistakes);
            Assert.Null(Summary);

            // Play again restarts the host, this time with the default player Cheater.
            Play(2);
            Host.Key("LeftShift+LeftControl+F1");   // cheat mode: no mistakes
            Click(0, 0);
            Host.Wait(0.1f);
            Host.Key("LeftShift+LeftControl+Space");   // all shown
            Assert.Equal((0, "cells_1_25", "cells_1_48"), (Mistakes, Shows(2, 0), Shows(0, 0)));
            Host.Key("LeftShift+LeftControl+F2");   // won
            Host.Wait(0.5f);
            Assert.Equal(3, Summary.Stars);
            // A cheat win still pays the level's full coins.
            Assert.Equal(Config.CoinsOnLevel(2), Reg.Coins.x);
        }
    }
}
