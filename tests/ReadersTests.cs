// Config's readers whose screens are not in this project: comics, cards and match levels, each from a file of its own;
// and the data files' numbers under a comma-decimal culture.
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace Tests {
    /// <summary>
    /// The tests set STREAMING_ASSETS_PATH and Config's statics and leave them set; TestHost.Start
    /// sets the path again for the scene tests.
    /// </summary>
    public class ReadersTests {
        /// <summary>A new data folder holding just this file, as Application.streamingAssetsPath.</summary>
        static void Data(string _file, string _text) {
            string d = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(d, _file)));
            File.WriteAllText(Path.Combine(d, _file), _text);
            // Every call makes a new folder and points STREAMING_ASSETS_PATH at it, so a reader
            // sees only this one file.
            Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", d);
        }

        [Fact]
        public void ComicsGiveStripsAndAnimations() {
            Data("xml/comics/comics2.xml", "<comics>\n<strip>\n<img id=\"sky\" x=\"0\" y=\"10\" path=\"comics/sky\"/>\n<!-- the hero -->\n"
                + "<img id=\"hero\" x=\"5\" y=\"-3\" path=\"comics/hero\" parent=\"sky\"/>\n</strip>\n<strip><img id=\"end\" x=\"1\" y=\"2\" path=\"comics/end\"/></strip>\n"
                + "<animation><step id=\"hero\" type=\"move\" start_time=\"0.5\" duration=\"2\" x=\"100\" loop=\"yes\"/></animation>\n</comics>");
            // The number picks the file: 2 reads comics2.xml. The XML comment is skipped, so hero
            // is strip 0's second image.
            Config.ReadComixConfig(2);
            Assert.Equal(2, Config.Strips.Length);
            ImportedObject hero = Config.Strips[0][1];
            Assert.Equal(("hero", 5, -3, "comics/hero", "sky"), (hero.name, hero.x, hero.y, hero.path, hero.parent));
            // sky has no parent attribute, so its parent is null.
            Assert.Null(Config.Strips[0][0].parent);
            Assert.Equal("end", Config.Strips[1][0].name);
            ImportedAnimation a = Config.Animations[0][0];
            Assert.Equal(("hero", "move", "yes", 0.5f, 2f, 100f), (a.id, a.type, a.loop, a.start_time, a.duration, a.x));
            // a missing number is infinity, a missing text null
            Assert.Equal((float.PositiveInfinity, float.PositiveInfinity, (string)null), (a.y, a.alpha, a.from));
        }

        [Fact]
        public void CardsGiveTheTiledObjects() {
            Data("xml/levels/cards/07.tmx", "<?xml version=\"1.0\"?>\n<map><objectgroup name=\"cards\">\n<object id=\"1\" gid=\"3\" x=\"10.7\" y=\"20\" rotation=\"90\"/>\n"
                + "<object id=\"2\" gid=\"5\" x=\"1\" y=\"2\"/>\n<object id=\"3\" x=\"4\" y=\"4\"/>\n</objectgroup></map>");
            // 7 reads cards/07.tmx. gid becomes type and rotation angle; x 10.7 comes back as 10,
            // and an object with no rotation gets angle 0.
            Config.ReadCardsConfig(7);
            Assert.Equal(3, Config.Cards.Length);
            Assert.Equal((10, 20, 3, 90), (Config.Cards[0].x, Config.Cards[0].y, Config.Cards[0].type, Config.Cards[0].angle));
            Assert.Equal((1, 2, 5, 0), (Config.Cards[1].x, Config.Cards[1].y, Config.Cards[1].type, Config.Cards[1].angle));
            // an object with no tile is left empty
            Assert.Equal((0, 0), (Config.Cards[2].x, Config.Cards[2].type));
        }

        [Fact]
        public void MatchLevelGivesTheMatrixLessOne() {
            Data("xml/levels/match/12.tmx", "<?xml version=\"1.0\"?>\n<map><layer name=\"l\"><data encoding=\"csv\">\n1,2,3,\n4,5,6\n</data></layer></map>");
            Config.ReadLevelMatch(12);
            // The csv's two rows of three become a [3, 2] matrix indexed by column then row, each
            // value less one: Matrix[0, 1] is the second row's 4 - 1 = 3.
            Assert.Equal(new int[,] { { 0, 3 }, { 1, 4 }, { 2, 5 } }, Config.Matrix);
            Assert.Empty(Config.SceneColors);
        }

        [Fact]
        public void NumbersWithADotReadTheSameUnderACommaDecimalCulture() {
            string d = TestHost.CopyData(), map = Path.Combine(d, "xml/map/");
            // Gives a point and a map object fractional coordinates written with a dot, in a copy
            // of the data folder.
            File.WriteAllText(map + "points.tmx", File.ReadAllText(map + "points.tmx").Replace("x=\"1033\" y=\"560\"", "x=\"1033.6\" y=\"560.4\""));
            File.WriteAllText(map + "map.tmx", File.ReadAllText(map + "map.tmx").Replace("x=\"1500\" y=\"300\"", "x=\"1500.5\" y=\"300.5\""));
            CultureInfo was = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try {
                // The comics and cards tests run again under de-DE, where a comma is the decimal
                // sign.
                ComicsGiveStripsAndAnimations();
                CardsGiveTheTiledObjects();
                Environment.SetEnvironmentVariable("STREAMING_ASSETS_PATH", d);
                Config.Points = null;
                Config.ReadMapConfig();
                Config.ReadMapTmx();
                // 1033.6 and 560.4 read as 1033 and 560, and 1500.5 and 300.5 as 1500 and 300.
                Assert.Equal((1033, 560, 1500, 300), (Config.Points[1].x, Config.Points[1].y, Config.MapObjects[1].x, Config.MapObjects[1].y));
                // the shipped painter level 3: its second area's number has scale 5.656854, and is written back so
                var area = Config.ReadPaintData(Path.Combine(TestHost.Shipped, "painter/levels/3.xml"))[1];
                Assert.Equal(5.656854f, area.scale);
                // ToString writes the scale with a dot under de-DE too.
                Assert.Contains("scale=\"5.656854\"", area.ToString());
            } finally {
                // Put back in finally so a failed assert leaves the culture as it was for later
                // tests.
                CultureInfo.CurrentCulture = was;
            }
        }

        [Fact]
        public void AMissingFileIsPrintedByTheConfigReadersAndThrownByTheMatchReader() {
            Data("xml/other.xml", "<a/>");
            // Cleared first, so the Null check shows the cards reader set nothing when its file is
            // missing.
            Config.Cards = null;
            Config.ReadComixConfig(1);
            Config.ReadCardsConfig(1);
            Assert.Null(Config.Cards);
            // ThrowsAny passes for IOException or any type derived from it, such as
            // FileNotFoundException.
            Assert.ThrowsAny<IOException>(() => Config.ReadLevelMatch(1));
        }
    }
}
