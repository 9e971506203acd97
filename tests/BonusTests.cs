// The mosaic game's bonuses (the buttons at x 4.82: dog, lamp, rocket, hammer) on level 2 (10x5: nine red cells, then
// green and blue), and its mini-game on level 1 (the question's nest, mini/01.tmx: three blocks).
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests {
    public class BonusTests {
        static ScreenMosaics Screen { get { return ScreenMosaics.Self; } }

        // as MosaicsTests plays a level, the random question seeded; then the bonus panel slides in
        static void Play(int _level, string _data = null) {
            // The seed is set before TestHost.Start, so whatever the level draws at start comes
            // out the same on every run.
            UnityEngine.Random.InitState(2);   // level 1: the question on a red digit
            SceneManager.Register("Map", () => { });
            // Level 1 starts its screen directly. Any other level starts the empty Map scene
            // registered above, and ScreenMosaics is loaded over it only after Reg.ScenePrev and
            // Reg.LevelCurrent are set, so both hold their values when it loads.
            TestHost.Start(_level == 1 ? "ScreenMosaics" : "Map", _data);
            Reg.PlayerData = new SaveData(0, "Ann");
            Reg.Help.AddRange(new[] { 0, 1, 2 });
            if (_level > 1) {
                Reg.ScenePrev = "ScreenMap";
                Reg.LevelCurrent = _level;
                SceneManager.LoadSceneAsync("ScreenMosaics", LoadSceneMode.Additive);
            }
            Host.Wait(1.2f);
        }

        /// <summary>
        /// The bonus buttons stand one unit apart down the column at x 4.82: index 0 at y 1.3,
        /// index 3 at y -1.7.
        /// </summary>
        static void Bonus(int _i) { Host.Click(4.82f, 1.3f - _i); }
        static SpriteButtonBuff Buff(int _i) { return Host.Find<SpriteButtonBuff>("Buff" + _i); }
        /// <summary>
        /// Grid coordinates become world ones at 0.4 per cell, right from CellsOffX and down from
        /// CellsOffY, so (2, 2) is 0.8 right of and 0.8 below the origin.
        /// </summary>
        static void Click(int _x, int _y) { Host.Click(Screen.CellsOffX + 0.4f * _x, Screen.CellsOffY - 0.4f * _y); }
        /// <summary>
        /// Recomputed from the live objects on each read, so every assertion sees the cells opened
        /// up to that moment.
        /// </summary>
        static Cell[] Opened { get { return PlayerLoop.AllObjects().Select(go => go.GetComponent<Cell>()).Where(c => c != null && c.IsOpened).ToArray(); } }

        [Fact]
        public void ABonusOpensCellsOfTheColourAndRecharges() {
            Play(2);
            Bonus(3);   // the hammer waits for a click
            Assert.Contains("Hammer", Host.Show("Popup/Text"));
            Click(0, 2);
            Host.Wait(0.5f);
            Bonus(0);   // the dog: a cell
            Host.Wait(2);
            Bonus(2);   // the rocket: three
            Host.Wait(3);
            // One cell from the hammer, one from the dog and three from the rocket make 5, all of
            // colour 2.
            Assert.Equal(5, Opened.Length);
            Assert.True(Opened.All(c => c.ColorId == 2) && Opened.Any(c => c.x == 0 && c.y == 2));
            Assert.True(Buff(0).Charging && Buff(2).Charging && Buff(3).Charging);
            Bonus(0);   // charging: nothing
            Host.Wait(2);
            Assert.Equal(5, Opened.Length);
            // Since the dog's click 2 + 3 + 2 + 56 = 63 s have passed, beyond its 60 s. The
            // rocket, clicked 3 + 2 + 56 = 61 s ago, must still be charging, so its wait runs
            // longer.
            Host.Wait(56);   // the dog's cooldown, 60 s
            Assert.False(Buff(0).Charging);
            Assert.True(Buff(2).Charging);
            Bonus(0);
            Host.Wait(2);
            Assert.Equal(6, Opened.Length);
        }

        [Fact]
        public void TheLampLightsFiveNineOrThirteenCellsByItsUpgrade() {
            string data = TestHost.CopyData();   // level 1 all red
            File.WriteAllText(Path.Combine(data, "xml/levels/mosaics/01.tmx"), "<map><layer><data>\n"
                + string.Concat(Enumerable.Repeat("3,3,3,3,3\n", 5)) + "</data></layer></map>");
            // Play restarts the level on each pass, and the upgrade is set after it, before the
            // lamp is pressed. Opened cells go 5, 9, 13 for u = 0, 1, 2.
            for (int u = 0; u < 3; u++) {
                Play(1, data);
                Reg.Upgrades[1] = u;
                Bonus(1);
                Host.Click(0, -3);   // a click outside cancels
                Assert.Null(Host.Find<BuffLight>("BuffLight"));
                Bonus(1);
                Click(2, 2);
                Host.Wait(0.5f);
                Assert.Equal(5 + 4 * u, Opened.Length);
            }
        }

        static Mini1010 OpenMini() {
            Play(1);
            // The first object carrying a ButtonRunMG; LINQ's First throws if the level shows
            // none.
            ButtonRunMG q = PlayerLoop.AllObjects().Select(go => go.GetComponent<ButtonRunMG>()).First(b => b != null);
            Host.Click(q.transform.position.x, q.transform.position.y);
            Host.Wait(0.5f);
            return Host.Find<Mini1010>("Mini1010");
        }
        /// <summary>
        /// Children 1 to 3 of Root are the three blocks; child 0 is left out.
        /// </summary>
        static Transform[] Blocks { get { return Enumerable.Range(1, 3).Select(i => GameObject.Find("Root").transform.GetChild(i)).ToArray(); } }

        // a block dragged by its first cell, to its own place in the nest or by the shift
        static void Put(Transform _block, Vector3 _shift = default) {
            Transform c = _block.GetChild(0);
            Vector3 from = c.position;
            // The nest is found by the first cell's name past its first four characters. The
            // target is that nest's position, minus the cell's local offset, plus its world offset
            // from the block. For a block that is neither scaled nor rotated the two offsets
            // cancel, and the cell is dropped on the nest's point plus _shift.
            Vector3 to = GameObject.Find("Nest" + c.name.Substring(4)).transform.position - c.localPosition + from - _block.position + _shift;
            Host.Mouse(from.x, from.y);
            Host.Down();
            Host.Mouse(to.x, to.y);
            Host.Wait(0.1f);
            Host.Up();
            Host.Wait(1);
        }

        [Fact]
        public void TheBlocksPutInTheNestBringTheDigitBack() {
            Assert.NotNull(OpenMini());
            foreach (Transform b in Blocks) Put(b);
            Assert.Null(Host.Find<Mini1010>("Mini1010"));
            Assert.DoesNotContain(PlayerLoop.AllObjects(), go => go.GetComponent<ButtonRunMG>() != null);
            Assert.Null(Host.Find<DigitAttn>("DigitAttn"));
            Assert.DoesNotContain("digit_question", Host.Show("Digit(Clone)"));
            Click(0, 0);   // the game goes on
            Assert.Single(Opened);
        }

        [Fact]
        public void ABlockOffTheNestReturnsAndSkipRecordsTheSkip() {
            Mini1010 mini = OpenMini();
            Transform b = Blocks[0];
            Vector3 home = b.localPosition;
            // Moved (3, -1) off its place, the block must come back to the same local position
            // with nothing nested.
            Put(b, new Vector3(3, -1));
            Assert.True(home == b.localPosition);
            Assert.Empty(mini.blocksNested);
            Host.Click(0, -2.6f);   // skip
            Host.Wait(1);
            Assert.Null(Host.Find<Mini1010>("Mini1010"));
            Assert.DoesNotContain("digit_question", Host.Show("Digit(Clone)"));
            // The five diagonal cells win the level, and level index 0 records 3 stars and 1 skip.
            for (int i = 0; i < 5; i++) Click(i, i);
            Host.Wait(0.5f);
            Assert.Equal((3, 1), (Achievement.GetLevelData(0).stars, Achievement.GetLevelData(0).skip));
        }
    }
}
