/*
 * Moves the real mouse pointer to the window edges on the large Bergpass map and checks that the
 * map scrolls and stops at its bounds. The pointer is parked in the middle at the end so later
 * tests do not keep scrolling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static PokeTD.Tests.GameFixture;

namespace PokeTD.Tests
{
    [Collection("Game")]
    public class ScrollTests
    {
        readonly GameFixture f;
        public ScrollTests(GameFixture f) { this.f = f; }

        [Fact]
        public void TheMouseAtTheScreenEdgesScrollsALargeMap()
        {
            var screen = f.StartGame("Bergpass");
            Map map = Field<Map>(screen, "map");
            // The pointer at the right edge scrolls left from the start X of 300; after 80 more
            // frames the map stops where its right edge (width times 32 pixels) meets x 940.
            MoveMouse(939, 300);
            f.Frames(5);
            Assert.True(map.X < 300);
            f.Frames(80);
            Assert.Equal(940 - map.Width * 32, map.X);

            MoveMouse(400, 703);
            f.Frames(35);
            Assert.Equal(704 - map.Height * 32, map.Y);
            // The top-left corner scrolls back until the render root returns to its starting point
            // (300, 0).
            MoveMouse(0, 0);
            f.Frames(85);
            Assert.Equal(new Vector2(300, 0), map.RenderRoot);
            MoveMouse(600, 300);
        }

        void MoveMouse(int x, int y)
        {
            // The headless display reads the pointer in screen coordinates.
            f.Game.Window.Position = Point.Zero;
            Mouse.SetPosition(x, y);
        }
    }
}
