/*
 * Plays rounds on the Wiesental map through the gameplay screen's own objects, which it reads out
 * of private fields by reflection. xUnit builds a new instance for each test, so the constructor
 * starts a fresh round on the shared game every time. Tests then either hand key presses and
 * clicks to the screen, or call Player, Waves and Dashboard directly and step them with Run at 60
 * updates per second. The asserted prices, lives and tile positions pin the behaviour of the
 * shipped map and tower data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static PokeTD.Tests.GameFixture;

namespace PokeTD.Tests
{
    [Collection("Game")]
    public class GameplayTests
    {
        readonly GameFixture f;
        GameplayScreen screen;
        Player player;
        Waves waves;
        Dashboard dashboard;
        Map map;

        public GameplayTests(GameFixture f)
        {
            this.f = f;
            // The id is static and carries over between tests, so each test sets it again before
            // its screen is built.
            Highscore.user_id = 1;
            screen = f.StartGame("Wiesental");
            // A renamed field in the screen makes Field throw MissingFieldException here, before
            // any test runs.
            player = Field<Player>(screen, "player");
            waves = Field<Waves>(screen, "waves");
            dashboard = Field<Dashboard>(screen, "dashboard");
            map = player.Map;
        }

        /// <summary>
        /// One 60 Hz frame: total time 0 and elapsed time 1/60 s. Run passes it to every update.
        /// </summary>
        static readonly GameTime Tick = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));

        /// <summary>
        /// Screen pixel of the middle of a tile.
        /// </summary>
        static Point Tile(int x, int y) => new Point(300 + x * 32 + 16, y * 32 + 16);

        /// <summary>
        /// Tile centres assume an origin at x = 300, y = 0 and 32-pixel tiles, so tile (4, 9) is
        /// clicked at (444, 304).
        /// </summary>
        void ClickTile(int x, int y, params Keys[] keys) => Click(screen, Tile(x, y).X, Tile(x, y).Y, keys);

        /// <summary>
        /// Player updates before Waves in each step. The condition is checked before every step, so
        /// one that is already true runs nothing.
        /// </summary>
        void Run(int updates, Func<bool> until = null)
        {
            for (int i = 0; i < updates && (until == null || !until()); i++)
            {
                player.Update(Tick, waves);
                waves.Update(Tick);
            }
        }

        /// <summary>
        /// Only the tower id and its cost from the wave data are filled in; the other arguments are
        /// null, empty or zero.
        /// </summary>
        BuyTableEntry Entry(int towerId) =>
            new BuyTableEntry(null, "", towerId, Vector2.Zero, null, null, Globals.waveDS.Towers.First(t => t.id == towerId).Cost, 0);

        [Fact]
        public void AChosenTowerIsPlacedOnAFreeTileForItsPrice()
        {
            int money = player.Money;
            // Q chooses tower 0, whose price of 60 the next assert checks. Placing it clears the
            // choice.
            Press(screen, Keys.Q);
            Assert.Equal(0, dashboard.ChosenTower.TowerID);

            ClickTile(4, 9);

            Assert.True(map.GetBlock(4, 9).HasTower);
            Assert.Equal(money - 60, player.Money);
            Assert.Null(dashboard.ChosenTower);

            Press(screen, Keys.W);
            // With LeftControl held the chosen tower stays chosen after it is placed. W's tower,
            // id 1, costs another 60, so 120 has gone in all.
            ClickTile(4, 8, Keys.LeftControl);
            Assert.Equal(1, dashboard.ChosenTower.TowerID);
            Assert.Equal(money - 120, player.Money);
        }

        [Fact]
        public void PlacementIsRefusedOnBlockedStartAndEndTilesAndWithoutMoney()
        {
            // (6, 5) lies in column 6's blocked rows, and the start and end tiles are refused as
            // well. 59 is one below tower 0's price of 60, while 60 exactly is accepted.
            Assert.False(player.PlaceTower(Entry(0), new Vector2(6, 5)));
            Assert.False(player.PlaceTower(Entry(0), map.StartBlock.Position));
            Assert.False(player.PlaceTower(Entry(0), map.EndBlock.Position));
            player.Money = 59;
            Assert.False(player.PlaceTower(Entry(0), new Vector2(3, 3)));
            player.Money = 60;
            Assert.True(player.PlaceTower(Entry(0), new Vector2(3, 3)));
        }

        [Fact]
        public void ATowerThatWouldCutThePathIsRefused()
        {
            // With ample money, only the path rule can refuse a placement.
            player.Money = 10000;
            // Column 6 is open in rows 0, 3 and 17 to 21 only: wall and water stand in the others.
            foreach (int y in new[] { 0, 3, 17, 18, 19, 20 })
                Assert.True(player.PlaceTower(Entry(5), new Vector2(6, y)));

            // Once the six towers stand, (6, 21) is the column's last open tile. A tower there
            // would close every route, so it is refused and the default path still runs through
            // it.
            Assert.False(player.PlaceTower(Entry(5), new Vector2(6, 21)));
            Assert.False(map.GetBlock(6, 21).HasTower);
            Assert.Contains(new Vector2(6, 21), map.DefaultPath);
        }

        [Fact]
        public void TheBuyTablePagesToTheSeventhTower()
        {
            // After >>>, slot 0 holds tower 6; after <<<, it holds tower 0 again.
            var buttons = Field<List<DashboardButton>>(dashboard, "buttons");
            buttons.Single(b => b.Caption == ">>>").Click();
            dashboard.SelectBuyTableEntry(0);
            Assert.Equal(6, dashboard.ChosenTower.TowerID);
            buttons.Single(b => b.Caption == "<<<").Click();
            dashboard.SelectBuyTableEntry(0);
            Assert.Equal(0, dashboard.ChosenTower.TowerID);
        }

        [Fact]
        public void TheCountdownStartsEachWaveAndWeiterStartsTheNextAtOnce()
        {
            // The first countdown comes from wave id 0's row. Each one-second update takes exactly
            // one second off it, so after countdown updates it reaches 0 and Next starts wave 0,
            // while wave 1 only gets its own countdown.
            int countdown = waves.secondsToNextWave;
            Assert.Equal(Globals.waveDS.Waves.First(w => w.id == 0).SecondsToNextWave, countdown);
            for (int s = 0; s < countdown; s++)
                waves.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            Assert.True(waves.WavesList[0].WaveStarted);
            Assert.False(waves.WavesList[1].WaveStarted);

            // Weiter starts wave 1 at once, and the countdown is then set to wave 2's delay.
            Field<List<DashboardButton>>(dashboard, "buttons").Single(b => b.Caption == "Weiter").Click();
            Assert.True(waves.WavesList[1].WaveStarted);
            Assert.Equal(waves.WavesList[2].SecondsToNextWave, waves.secondsToNextWave);
        }

        [Fact]
        public void ACreepThatReachesTheEndCostsALifeAndShowsAMessage()
        {
            // Run stops at the first life lost, so exactly one life has gone when the check runs.
            waves.Next();
            Run(5000, () => player.Lives < 20);
            Assert.Equal(19, player.Lives);
            // The message system is shared through Globals and may still hold messages from
            // earlier tests. Contains needs only this one.
            var messages = Field<List<UIMessage>>(Globals.MessageSystem, "messages");
            Assert.Contains(messages, m => m.Text == "Du hast 1 Leben verloren!");
        }

        [Fact]
        public void AMessageFadesOutOverItsFadeTime()
        {
            // With the 100 given, after 50 ms the alpha is 127, about half of 255. Going past the
            // end leaves 0, and a message given 0 is at 0 after its first update.
            var message = new UIMessage("Du hast 1 Leben verloren!", Color.DarkRed, 0, 100, null);
            message.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(50)));
            Assert.Equal(127, message.Color.A);
            message.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(60)));
            Assert.Equal(0, message.Color.A);

            var noFade = new UIMessage("", Color.DarkRed, 0, 0, null);
            noFade.Update(Tick);
            Assert.Equal(0, noFade.Color.A);
        }

        [Fact]
        public void CreepsAreReroutedAroundANewTowerAndFlyersTakeTheirOwnPath()
        {
            waves.Next();
            Run(120);
            // After 2 s at least one creep has spawned. Path[3] is a tile on its route, so a tower
            // there must push the route off it once UpdatePaths runs.
            Creep walker = waves.WavesList[0].Creeps.First(c => c.isSpawned);
            Vector2 ahead = walker.Path[3];

            player.Money = 1000;
            Assert.True(player.PlaceTower(Entry(0), ahead));
            waves.UpdatePaths();
            Assert.DoesNotContain(ahead, walker.Path);

            // Takes the first wave whose first creep flies. Its path equals the map's FlyingPath
            // even after the new tower.
            Creep flyer = waves.WavesList.First(w => w.Creeps[0].isFlying).Creeps[0];
            Assert.Equal(map.FlyingPath, flyer.Path);
        }

        [Fact]
        public void ATowerKillsACreepInRangeWhichPaysItsMoney()
        {
            player.Money = 1000;
            // Run stops as soon as the first creep of wave 0 dies. The kill must pay exactly its
            // MoneyPerKill on top of the money left after buying tower 10.
            Assert.True(player.PlaceTower(Entry(10), new Vector2(2, 9)));
            int money = player.Money;
            waves.Next();
            Creep first = waves.WavesList[0].Creeps[0];
            Run(3000, () => first.isDead);

            Assert.True(first.isDead);
            Assert.Equal(1, player.KillCount);
            Assert.Equal(money + first.MoneyPerKill, player.Money);
            // A kill also leaves money-popup data in its wave and particles in the shared particle
            // system.
            Assert.NotEmpty(Field<List<float[]>>(waves.WavesList[0], "moneyDrawData"));
            Assert.NotEmpty(Field<List<Particle>>(Globals.ParticleSystem, "Particles"));
        }

        [Fact]
        public void HealthBarsOfDamagedCreepsMakeNoNewTextureEachFrame()
        {
            waves.Next();
            Run(120);
            Creep creep = waves.WavesList[0].Creeps.First(c => c.isSpawned);
            creep.HP = creep.MaxHP - 1;

            // GraphicsDevice tracks its graphics resources in the private _resources set. A new
            // texture per drawn frame would add about 20 entries over these 20 draws, so at most
            // one new entry is allowed.
            var resources = (HashSet<WeakReference>)typeof(Microsoft.Xna.Framework.Graphics.GraphicsDevice)
                .GetField("_resources", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f.Game.GraphicsDevice);
            int before = resources.Count;
            var spriteBatch = f.Screens.SpriteBatch;
            for (int i = 0; i < 20; i++)
            {
                spriteBatch.Begin();
                waves.WavesList[0].Draw(spriteBatch, Field<Microsoft.Xna.Framework.Graphics.SpriteFont>(screen, "font"));
                spriteBatch.End();
            }
            Assert.True(resources.Count <= before + 1);
        }

        [Fact]
        public void ATowerAimsOnlyAtCreepsItCanHit()
        {
            Tower airOnly = new Tower(4, null, null) { Position = new Vector2(3, 3) };
            Tower groundOnly = new Tower(5, null, null) { Position = new Vector2(3, 3) };
            Creep walker = new Creep(0) { isSpawned = true, Position = new Vector2(4 * 32, 3 * 32) };
            Creep flyer = new Creep(1) { isSpawned = true, Position = new Vector2(3 * 32, 4 * 32) };
            // This creep has the flyer's type but lies 12 tiles away. Tower 4 therefore picks the
            // near flyer, tower 5 picks the walker, and an unspawned creep is never picked.
            Creep farAway = new Creep(1) { isSpawned = true, Position = new Vector2(15 * 32, 15 * 32) };

            airOnly.ChooseTarget(new List<Creep> { farAway, walker, flyer });
            Assert.Same(flyer, airOnly.Target);
            groundOnly.ChooseTarget(new List<Creep> { farAway, flyer, walker });
            Assert.Same(walker, groundOnly.Target);
            walker.isSpawned = false;
            groundOnly.ChooseTarget(new List<Creep> { walker });
            Assert.Null(groundOnly.Target);
        }

        [Fact]
        public void EffectsStunSlowAndBurnTheCreepForTheirTime()
        {
            // Slow halves the speed and stun sets it to 0. After one more second both have run out
            // and the base speed is back. Burn takes a twentieth of MaxHP in its first tick, and
            // an unknown effect name gives null.
            Creep creep = new Creep(0);
            int speed = creep.Speed;
            TowerEffect slow = TowerEffect.Get("creep.slow", creep, 1);
            slow.Update(Tick);
            Assert.Equal(speed / 2, creep.Speed);
            TowerEffect stun = TowerEffect.Get("creep.stun", creep, 1);
            stun.Update(Tick);
            Assert.Equal(0, creep.Speed);
            stun.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            slow.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
            Assert.Equal(speed, creep.Speed);

            TowerEffect.Get("creep.burn", creep, 1).Update(Tick);
            Assert.Equal(creep.MaxHP - creep.MaxHP / 20, creep.HP);
            Assert.Null(TowerEffect.Get("none", creep, 1));
        }

        [Fact]
        public void USpendsTheUpgradeAndDeleteSellsForHalf()
        {
            // E chooses a tower costing 50 (1000 to 950). U upgrades it to type 9 for another 100
            // (850), and a second U leaves 850. Delete brings 50 back (900), frees the tile and
            // clears the dashboard state.
            player.Money = 1000;
            Press(screen, Keys.E);
            ClickTile(3, 3);
            Assert.Equal(950, player.Money);
            Tower tower = Field<List<Tower>>(player, "towers").Single();
            // What a click on the tower's tile does.
            typeof(Dashboard).GetMethod("t_Clicked", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(dashboard, new object[] { tower, null });

            Press(screen, Keys.U);
            Tower upgraded = Field<List<Tower>>(player, "towers").Single();
            Assert.Equal(9, upgraded.TowerType);
            Assert.Equal(850, player.Money);
            Assert.Same(upgraded, dashboard.SelectedTower);

            Press(screen, Keys.U);
            Assert.Equal(850, player.Money);

            Press(screen, Keys.Delete);
            Assert.Empty(Field<List<Tower>>(player, "towers"));
            Assert.Equal(900, player.Money);
            Assert.False(map.GetBlock(3, 3).HasTower);
            Assert.Equal(DashboardState.none, dashboard.State);
        }

        [Fact]
        public void AButtonWithoutAFontIsDrawnInactive()
        {
            // No font is set, so Update leaves the button inactive, and Draw must still work with
            // the inactive texture alone.
            var button = new DashboardButton("Weiter", true, new Rectangle(100, 370, 75, 20))
            {
                inactiveTexture = new Microsoft.Xna.Framework.Graphics.Texture2D(f.Game.GraphicsDevice, 1, 1)
            };
            button.Update();
            Assert.False(button.isActive);
            var spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(f.Game.GraphicsDevice);
            spriteBatch.Begin();
            button.Draw(spriteBatch);
            spriteBatch.End();
        }

        [Fact]
        public void AnUpgradeNeedsTheMoney()
        {
            player.Money = 1000;
            Assert.True(player.PlaceTower(Entry(0), new Vector2(3, 3)));
            Tower tower = Field<List<Tower>>(player, "towers").Single();
            // At 119 the upgrade is refused: the same tower object stays in the list and no money
            // is taken.
            player.Money = 119;
            player.UpgradeTower(tower);
            Assert.Same(tower, Field<List<Tower>>(player, "towers").Single());
            Assert.Equal(119, player.Money);
        }

        [Fact]
        public void EscOpensThePauseMenuWhichContinuesOrQuitsToTheMainMenu()
        {
            // The 40 frames let screen transitions finish. While the pause menu is on top the
            // gameplay screen is inactive, and Enter on the menu's first item resumes it.
            Press(screen, Keys.Escape);
            var pause = f.Top<PauseMenuScreen>();
            f.Frames(40);
            Assert.False(screen.IsActive);
            Press(pause, Keys.Enter);
            f.Frames(40);
            Assert.True(screen.IsActive);

            Press(screen, Keys.Escape);
            pause = f.Top<PauseMenuScreen>();
            // Down and Enter choose the second item, and Enter confirms the message box. After 90
            // frames only the background and the main menu remain.
            Press(pause, Keys.Down);
            Press(pause, Keys.Enter);
            Press(f.Top<MessageBoxScreen>(), Keys.Enter);
            f.Frames(90);
            Assert.Collection(f.Screens.GetScreens(), s => Assert.IsType<BackgroundScreen>(s), s => Assert.IsType<MainMenuScreen>(s));
        }

        [Fact]
        public void TheGameIsLostOnceWhenTheLastLifeGoes()
        {
            // With one life left, the first creep to get through ends the game. Run goes on until
            // wave 0 is cleared, so more creeps may get through, yet OnGameLost must fire only
            // once.
            int lost = 0;
            player.OnGameLost += (s, e) => lost++;
            waves.Next();
            player.Lives = 1;
            Run(20000, () => waves.WavesList[0].WaveCleared);
            Assert.Equal(1, lost);
            Assert.StartsWith("Du hast verloren.", Field<string>(f.Top<MessageBoxScreen>(), "message"));
        }

        [Fact]
        public void TheGameIsWonOnceWhenEveryWaveIsCleared()
        {
            // Every creep is set to 0 HP as its wave starts. The 120 updates let the waves
            // register the deaths, and OnGameBeaten fires once although Update keeps running.
            int won = 0;
            waves.OnGameBeaten += (s, e) => won++;
            foreach (Wave wave in waves.WavesList)
            {
                waves.Next();
                foreach (Creep creep in wave.Creeps)
                    creep.HP = 0;
            }
            Run(120);
            Assert.Equal(1, won);
            Assert.StartsWith("Du hast gewonnen!", Field<string>(f.Top<MessageBoxScreen>(), "message"));
        }
    }
}
