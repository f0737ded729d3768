using System.Linq;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace PokeTD.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture f;
        public StartTests(GameFixture f) { this.f = f; }

        [Fact]
        public void GameOpensOnTheMainMenuWithMusic()
        {
            var screens = f.Screens.GetScreens();
            Assert.IsType<BackgroundScreen>(screens[0]);
            Assert.Contains(screens, s => s is MainMenuScreen);
            Assert.True(Globals.mediaPlaying);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
        }
    }
}
