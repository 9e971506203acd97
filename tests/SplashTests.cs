/*
 * Checks that the splash scene shows splash2, then splash1 after 2.5 s, then removes its renderer
 * and loads ScreenMain, leaving ScreenSplash as Reg.ScenePrev; a click half a second in moves on
 * to splash1.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests {
    public class SplashTests {
        static string Shown() { return Host.Find<SpriteRenderer>("Splash").sprite.texture.name; }

        [Fact]
        public void SplashesRunDownToTheMainScreen() {
            TestHost.Start("ScreenSplash");
            // Registered after the start, ScreenMain makes a MainLoaded object when loaded, which
            // shows it was reached.
            SceneManager.Register("ScreenMain", () => new GameObject("MainLoaded"));
            Assert.Equal("splash2", Shown());
            Host.Wait(2.5f);
            Assert.Equal("splash1", Shown());
            Host.Wait(2.5f);
            Assert.Null(Host.Find<SpriteRenderer>("Splash"));
            Assert.NotNull(GameObject.Find("MainLoaded"));
            Assert.Equal("ScreenSplash", Reg.ScenePrev);
        }

        [Fact]
        public void AClickSkipsAnImage() {
            TestHost.Start("ScreenSplash");
            Host.Wait(0.5f);
            Host.Click(0, 0);
            Host.Wait(0.6f);
            Assert.Equal("splash1", Shown());
        }
    }
}
