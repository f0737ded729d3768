/*
 * Checks that both shipped .map files load with consistent names, paths, wave and tile data, and
 * that path-finding treats flyers and blocked tiles differently. The fixture is injected only so
 * the shared game is set up before any Map is loaded.
 */
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace PokeTD.Tests
{
    [Collection("Game")]
    public class MapTests
    {
        public MapTests(GameFixture f) { }

        [Fact]
        public void EveryShippedMapLoadsWithAPathFromStartToEnd()
        {
            string[] files = Directory.GetFiles("Maps", "*.map");
            Assert.Equal(2, files.Length);
            foreach (string file in files)
            {
                // Loads straight from the file with an empty texture list, so only data is checked
                // here.
                var map = new Map(Vector2.Zero, new System.Collections.Generic.List<Microsoft.Xna.Framework.Graphics.Texture2D>(), file);
                Assert.Equal(Path.GetFileNameWithoutExtension(file), map.Name);
                Assert.Equal(map.EndBlock.Position, map.DefaultPath.Last());
                Assert.All(map.DefaultPath, p => Assert.True(map.GetBlock((int)p.X, (int)p.Y).isWalkable()));
                Assert.True(map.WaveData.Towers.Count(t => t.isbase) > 6);
                Assert.NotEmpty(map.TilesetData.Tile);
            }
        }

        [Fact]
        public void AFlyersPathCrossesWallsAndABlockedTileReroutesTheWalkers()
        {
            Map map = GameFixture.LoadMap("Wiesental");
            Assert.True(map.FlyingPath.Count < map.DefaultPath.Count);
            Assert.Contains(map.FlyingPath, p => !map.GetBlock((int)p.X, (int)p.Y).isWalkable());

            // The third tile of the walking path is occupied by a tower, and the test relies on
            // that making it impassable, so a freshly computed walker path must avoid it yet still
            // reach the end block.
            Vector2 blocked = map.DefaultPath[2];
            map.GetBlock((int)blocked.X, (int)blocked.Y).HasTower = true;
            var rerouted = map.pathToEndBlock(map.StartBlock, false);
            Assert.DoesNotContain(blocked, rerouted);
            Assert.Equal(map.EndBlock.Position, rerouted.Last());
        }
    }
}
