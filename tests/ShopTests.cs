// The office's shop: the switches at (-6.3, -3.2) bonuses and (-5.5, -3.2) decor; the shown panel's four buttons at
// x 3, 3.8, 4.6, 5.4, y -3 (the decor panel at the start). buffs.xml: the dog 500 then 1500, the lamp 400 then 1200,
// decor 0-3 (Upgrades[4..7]) 300, 800, 1000, 1200; the coins trophy (5) at 20000.
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests {
    public class ShopTests {
        static string Bank { get { return GameObject.Find("Bank").GetComponent<TextMesh>().text; } }
        static string Sprite(string _path) { return GameObject.Find(_path).GetComponent<SpriteRenderer>().sprite.name; }
        static string Label(string _path) { return GameObject.Find(_path).GetComponent<TextMesh>().text; }
        static string Text(string _name) { return Host.Find<Text>(_name).text; }
        /// <summary>
        /// True when the switch has an attn child; GameObject.Find takes the path, such as
        /// switch_decor/attn.
        /// </summary>
        static bool Attn(string _panel) { return GameObject.Find("switch_" + _panel + "/attn") != null; }

        // the office with the bank and the first level records set before it starts
        static void Start(float _coins, params int[] _records) {
            // An empty scene registered as Before gives TestHost.Start something to start, so the
            // coins and records below are in place before the office scene is loaded next to it.
            SceneManager.Register("Before", () => { });
            TestHost.Start("Before");
            // Both parts of Coins are set to the same amount.
            Reg.Coins = new Vector2(_coins, _coins);
            // The records fill LevelData from index 0; later entries keep what TestHost.Start
            // left.
            _records.CopyTo(Reg.LevelData, 0);
            SceneManager.LoadSceneAsync("ScreenOffice", LoadSceneMode.Additive);
            Host.Wait(1);
        }

        static void Open(float _x) { Host.Click(_x, -3); Host.Wait(0.5f); }
        static void Close() { Host.Press("ButtonCancel"); Host.Wait(0.5f); }
        static void Buffs() { Host.Click(-6.3f, -3.2f); Host.Wait(1); }

        [Fact]
        public void ABonusBoughtThroughThePopupRaisesItsLevelAndTheBankFallsByItsPrice() {
            TestHost.Start("ScreenOffice");
            Host.Wait(1);
            Assert.Equal("0", Bank);
            Host.Key("LeftShift+LeftControl+KeypadPlus");  // the cheater's coins
            Host.Wait(1);
            Assert.Equal("10000", Bank);
            Buffs();
            Open(3);                                       // the dog
            Assert.Equal(Loc.GetString("SHOP_DOG"), Text("Title"));
            Assert.Equal("500", Text("Price"));
            // Press returns whether the button could be pressed; the tests below get false for a
            // refused buy.
            Assert.True(Host.Press("ButtonBuy"));
            Host.Wait(1);
            Assert.Equal(1, Reg.Upgrades[0]);
            // 10000 - 500 = 9500.
            Assert.Equal(9500, Reg.Coins.x);
            Assert.Equal("9500", Bank);
            Assert.Equal("bonus_1", Sprite("buffs0/icon"));
        }

        [Fact]
        public void NotEnoughCoinsOrABonusAtItsLastLevelCannotBuy() {
            // 450 is 50 short of the dog's 500.
            Start(450);
            Buffs();
            Open(3);                                       // the dog: 500
            Assert.Equal("500", Text("Price"));
            Assert.False(Host.Press("ButtonBuy"));
            Close();
            // The lamp has two prices, so level 2 is its last.
            Reg.Upgrades[1] = 2;
            Open(3.8f);                                    // the lamp, affordable but at its last level
            Assert.Equal(Loc.GetString("UPGRADE_DONE"), Text("Price"));
            Assert.False(Host.Press("ButtonBuy"));
            Close();
            Assert.Equal(0, Reg.Upgrades[0]);
            Assert.Equal(450, Reg.Coins.x);
        }

        [Fact]
        public void ADecorBoughtStandsInTheOfficeAndTheQuadDoneMovesToTheNext() {
            Start(300);
            // 300 is below both bonuses' first prices, 500 and 400, and equals decor 0's 300.
            Assert.False(Attn("buffs"));                   // 300 buys no bonus, but the first item of decor
            Assert.True(Attn("decor"));
            Assert.Null(GameObject.Find("decor_0"));
            // Upgrades[5] is decor 1, the second button.
            Reg.Upgrades[5] = 1;
            Open(3.8f);                                    // an item bought is not sold again
            Assert.Equal(Loc.GetString("UPGRADE_DONE"), Text("Price"));
            Close();
            // With decor 1, 2 and 3 marked, buying decor 0 completes the four: 300 - 300 = 0
            // coins, and the attn mark goes.
            Reg.Upgrades[6] = Reg.Upgrades[7] = 1;
            Open(3);
            Assert.Equal(Loc.GetString("DECOR_1"), Text("Title"));
            Host.Press("ButtonBuy");
            Host.Wait(1);
            Assert.Equal(1, Reg.Upgrades[4]);
            Assert.Equal(0, Reg.Coins.x);
            Assert.Equal("decor_0", Sprite("decor_0/item"));
            Assert.Equal("decor_icon_4", Sprite("decor0/icon"));
            Assert.False(Attn("decor"));
            // The four items bought, the panel's first button now holds the next four's first
            // item.
            Open(3);
            Assert.Equal(Loc.GetString("DECOR_5"), Text("Title"));
        }

        [Fact]
        public void ATrophyOpensOnItsConditionAndTheOthersCountTheLevelRecords() {
            // Each record counts its stars in its last digit, 10 for a hint and 100 for a skip: 3,
            // 3, 3, 3 and 2 make 14 stars; four records lack a hint, 103 is the one skip and four
            // have three stars.
            Start(10000, 3, 3, 13, 103, 2);                // stars + 10 hints + 100 skip
            Assert.Equal("Have 20000 coins in the bank", GameObject.Find("trophy_5").GetComponentsInChildren<TextMesh>(true)[0].text);
            Assert.Equal("10000/20000", Label("trophy_5/count"));
            Assert.Equal("4/5", Label("trophy_0/count"));  // no hint
            Assert.Equal("1/45", Label("trophy_1/count")); // skipped
            Assert.Equal("4/10", Label("trophy_3/count")); // three stars
            Assert.Equal("14/150", Label("trophy_6/count"));
            // The cheat's 10000 coins bring the bank to 20000, which opens trophy 5 and empties
            // its count label; trophy 0 stays shut at 4 of 5.
            Host.Key("LeftShift+LeftControl+KeypadPlus");
            Host.Wait(1);
            Assert.Equal(1, Reg.Trophies[5]);
            Assert.Equal("trophy_5_1", Sprite("trophy_5"));
            Assert.Equal("", Label("trophy_5/count"));
            Assert.Equal(0, Reg.Trophies[0]);
        }
    }
}
