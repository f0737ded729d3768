/*
 * Runs one round of tower defense on a given map, then drives the score submission dialogs.
 * Activate loads textures and sounds by counting files in content folders, builds the Player,
 * Waves and Dashboard around the shared map, and wires their events back to this screen. Each
 * frame, HandleInput turns keys and clicks into tower selection, placement, upgrade and sale.
 * Update scrolls and clamps the map and advances player, waves and particles, but only while the
 * screen is active. A win or a loss opens a message box with the score, and every path through the
 * dialogs that follow ends in scr_win_Cancelled, which loads the main menu.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
#endregion

namespace PokeTD
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    internal class GameplayScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created on the first fresh activation and reused afterwards; all gameplay assets are
        /// loaded through it from the "Content" root.
        /// </summary>
        ContentManager content;
        SpriteFont font;
        SpriteFont smallfont;

        /// <summary>
        /// The map passed to the constructor, shared by the player, the waves and the scrolling
        /// code, which moves it by changing X and Y.
        /// </summary>
        Map map;

        Dashboard dashboard;
        Waves waves;
        Player player;

        // playtime for highscore
        float PlayedTime;

        /// <summary>
        /// Fade amount from 0 to 1 that grows while another screen covers this one, and shrinks
        /// back otherwise.
        /// </summary>
        float pauseAlpha;

        InputAction pauseAction;
        InputAction shortcutTowerSelection;
        InputAction sellTower, upgradeTower;

        /// <summary>
        /// Played by the message box on both a win and a loss.
        /// </summary>
        Song GameBeatenEffect;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen(Map map)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            pauseAction = new InputAction(
                new[] { Buttons.Start, Buttons.Back }, new Keys[] { Keys.Escape }, true);
            shortcutTowerSelection = new InputAction(
                null, new Keys[] { Keys.Q, Keys.W, Keys.E, Keys.A, Keys.S, Keys.D }, false);
            sellTower = new InputAction(
                null, new Keys[] { Keys.Delete }, true);
            upgradeTower = new InputAction(
                null, new Keys[] { Keys.U }, true);

            this.map = map;
            // Places the map's drawing origin 300 px from the left; HandleInput's on-map test uses
            // the same 300 px left edge.
            map.RenderRoot = new Vector2(300, 0);
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            // Only a fresh activation loads content and builds the game state; a preserved
            // instance keeps its existing player, waves and dashboard.
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                // Stops any music still playing from the menus before the round starts.
                MediaPlayer.Stop();

                font = content.Load<SpriteFont>("SegoeUIMono");
                smallfont = content.Load<SpriteFont>("Smallfont");

                // Both global systems are created only when missing, so later rounds reuse the
                // same instances.
                if (Globals.ParticleSystem == null)
                    Globals.ParticleSystem = new ParticleSystem();

                if (Globals.MessageSystem == null)
                    Globals.MessageSystem = new MessageSystem(3000, 100, content.Load<SpriteFont>("SegoeUISemibold"));
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(content.RootDirectory);

                    // The number of files in each folder decides how many indexed assets are
                    // requested, so the assets must be named creep0, creep1, … without gaps; three
                    // files load creep0 to creep2.
                    FileInfo[] creepfiles = dir.GetFiles("Creeps/*.*");
                    List<Texture2D> creeptextures = new List<Texture2D>();
                    List<SoundEffect> creepsfx = new List<SoundEffect>();
                    for (int i = 0; i < creepfiles.Length; i++)
                    {
                        creeptextures.Add(content.Load<Texture2D>("Creeps/creep" + i));
                    }

                    FileInfo[] creepsfxfiles = dir.GetFiles("Sfx/Creeps/*.*");
                    // The number of sounds requested comes from the count of files under
                    // Sfx/Creeps, and each sound is loaded by its bare index.
                    for (int i = 0; i < creepsfxfiles.Length; i++)
                    {
                        creepsfx.Add(content.Load<SoundEffect>("Sfx/Creeps/" + i));
                    }

                    FileInfo[] infofiles = dir.GetFiles("Dashboard/*.*");
                    Dictionary<string, Texture2D> infotextures = new Dictionary<string, Texture2D>();
                    foreach (FileInfo fi in infofiles)
                    {
                        string name = Path.GetFileNameWithoutExtension(fi.Name);
                        // Dashboard textures are keyed by file name without extension, so two
                        // files that differ only in extension would make Add throw on the
                        // duplicate key.
                        infotextures.Add(name, content.Load<Texture2D>("Dashboard/" + name));
                    }

                    Tower.TowerBase = content.Load<Texture2D>("Tower/base");

                    FileInfo[] towerfiles = dir.GetFiles("Tower/tower*.*");
                    List<Texture2D> towers = new List<Texture2D>();
                    List<Texture2D> towerbullets = new List<Texture2D>();
                    // One count drives both lists, so tower i always pairs with bullets/bullet i,
                    // and the two lists stay index-aligned.
                    for (int i = 0; i < towerfiles.Length; i++)
                    {
                        towers.Add(content.Load<Texture2D>("Tower/tower" + i));
                        towerbullets.Add(content.Load<Texture2D>("Tower/bullets/bullet" + i));
                    }

                    towerfiles = dir.GetFiles("Tower/Buypics/*.*");
                    Dictionary<string, Texture2D> buypics = new Dictionary<string, Texture2D>();
                    foreach (FileInfo fi in towerfiles)
                    {
                        string name = Path.GetFileNameWithoutExtension(fi.Name);
                        // Buy pictures are keyed by their file name, so the dashboard looks them
                        // up by that name rather than by position.
                        buypics.Add(name, content.Load<Texture2D>("Tower/Buypics/" + name));
                    }

                    FileInfo[] miscfiles = dir.GetFiles("MiscGfx/*.*");
                    // Index 0 is the free-tile marker and 1 the blocked-tile marker, so the list
                    // is taken in name order.
                    Array.Sort(miscfiles, (a, b) => string.CompareOrdinal(a.Name, b.Name));
                    List<Texture2D> misc = new List<Texture2D>();
                    foreach (FileInfo fi in miscfiles)
                    {
                        string name = Path.GetFileNameWithoutExtension(fi.Name);
                        misc.Add(content.Load<Texture2D>("MiscGfx/" + name));
                    }

                    SoundEffect towerplaceeffect = content.Load<SoundEffect>("Sfx/towerplace");
                    SoundEffect wavebeateneffect = content.Load<SoundEffect>("Sfx/wavebeaten");
                    GameBeatenEffect = content.Load<Song>("Sfx/gamebeaten");

                    FileInfo[] types = dir.GetFiles("Type/*.*");
                    List<Texture2D> typepics = new List<Texture2D>();
                    for (int i = 0; i < types.Length; i++)
                    {
                        // Type pictures are loaded as Type/0, Type/1 and so on, one for each file
                        // found in the folder.
                        typepics.Add(content.Load<Texture2D>("Type/" + i));
                    }

                    // The map's tileset and wave data are copied into Globals before the Player
                    // and Waves are constructed from the same map.
                    Globals.tilesetDS = map.TilesetData;
                    Globals.waveDS = map.WaveData;
                    player = new Player(map, towers, towerbullets, misc, "Prireto", map.StartMoney, 20,
                        towerplaceeffect, content.Load<Texture2D>("circle"));
                    waves = new Waves(map, player, creeptextures, creepsfx, wavebeateneffect);
                    dashboard = new Dashboard(infotextures, buypics, typepics, font, smallfont, waves, player, content.Load<Texture2D>("circle"));


                    // set playtime to 0
                    PlayedTime = 0;

                    // A new tower notifies the dashboard; a loss and a win each open the score
                    // dialog; the dashboard's pause button opens the pause menu.
                    player.TowerCreated += new TowerCreatedEventHandler(dashboard.player_TowerCreated);
                    player.OnGameLost += new GameLostEventHandler(player_OnGameLost);
                    waves.OnGameBeaten += new GameBeatenEventHandler(waves_OnGameBeaten);
                    dashboard.OnPauseClicked +=new ClickedEventArgsHandler(dashboard_OnPauseClicked);
                    // once the load has finished, we use ResetElapsedTime to tell the game's
                    // timing mechanism that we have just finished a very long frame, and that
                    // it should not try to catch up.
                    }
                catch (DirectoryNotFoundException ex)
                {
                    // Only a missing folder is caught and written to the console; any other load
                    // failure propagates out of Activate.
                    Console.WriteLine(ex.Message);
                    Console.WriteLine(ex.StackTrace);
                }

                ScreenManager.Game.ResetElapsedTime();
            }

        }

        private void player_OnGameLost(Object sender, GameLostEventArgs e)
        {

            // The score is taken from the player together with the seconds actually played, since
            // PlayedTime does not grow while the screen is inactive.
            int score = player.GetScore(PlayedTime);

            MessageBoxScreen messageBox = new MessageBoxScreen("Du hast verloren.\nDeine Punktzahl ist " + score + "\nMöchtest du deinen Highscore eintragen?", GameBeatenEffect);

            // Accepting starts the highscore flow; cancelling returns straight to the main menu.
            messageBox.Accepted += scr_win_Accepted;
            messageBox.Cancelled += scr_win_Cancelled;

            ScreenManager.AddScreen(messageBox);
        }


        void dashboard_OnPauseClicked(object sender, ClickedEventArgs e)
        {
            // Opens the same pause menu that Escape or the gamepad buttons open in HandleInput.
            PauseMenuScreen pauseMenu = new PauseMenuScreen();

            ScreenManager.AddScreen(pauseMenu);
        }

        void waves_OnGameBeaten(object sender, GameBeatenEventArgs e)
        {
            int score = player.GetScore(PlayedTime);

            MessageBoxScreen messageBox = new MessageBoxScreen("Du hast gewonnen!\nDeine Punktzahl ist " + score + "\nMöchtest du deinen Highscore eintragen?", GameBeatenEffect);

            messageBox.Accepted += scr_win_Accepted;
            messageBox.Cancelled += scr_win_Cancelled;

            ScreenManager.AddScreen(messageBox);
        }

        /// <summary>
        /// Guests are first asked for a name; signed-in users skip the prompt and submit at once
        /// with empty text alongside Highscore.user_id.
        /// </summary>
        void scr_win_Accepted(object sender, EventArgs e)
        {
            Globals.MessageSystem.Clear();

            if (Highscore.IsGuest())
            {
                InputBoxScreen nameInput = new InputBoxScreen("Gib bitte deinen Namen ein!");

                nameInput.Accepted += scr_highscore_Accepted;
                nameInput.Cancelled += scr_win_Cancelled;

                ScreenManager.AddScreen(nameInput);
            }
            else
                scr_highscore_Accepted(null, new InputEventArgs(""));
        }


        void scr_highscore_Accepted(object sender, InputEventArgs e)
        {

            // The score is recomputed here because this handler is also reached from the name
            // prompt, after the earlier message box.
            int score = player.GetScore(PlayedTime);

            String highscoreresult;

            string mapinfo = "map:" + map.Name;

            // A return value of -1 counts as failure, and any other value is reported as success.
            if (Highscore.submitHighscore(Highscore.user_id, e.Text, score, mapinfo) == -1)
                highscoreresult = "Fehler beim Eintragen des Highscores!";
            else
                highscoreresult = "Highscore erfolgreich eingetragen!";

            MessageBoxScreen messageBox = new MessageBoxScreen(highscoreresult, false);

            // Both buttons of the result box lead back to the main menu.
            messageBox.Accepted += scr_win_Cancelled;
            messageBox.Cancelled += scr_win_Cancelled;

            ScreenManager.AddScreen(messageBox);
        }

        /// <summary>
        /// This is the shared exit of the end-of-game flow: it clears pending messages and loads a
        /// background screen and the main menu through the loading screen.
        /// </summary>
        void scr_win_Cancelled(object sender, EventArgs e)
        {
            Globals.MessageSystem.Clear();
            LoadingScreen.Load(ScreenManager, false, new GameScreen[]
            {
                null,
                new BackgroundScreen(),
                new MainMenuScreen()
            });
        }


        public override void Deactivate()
        {
            base.Deactivate();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
        }


        #endregion


        #region Update and Draw


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            KeyboardState keyboardState = input.CurrentKeyboardState;
            GamePadState gamepadState = input.CurrentGamePadState;
            MouseState mouseState = input.CurrentMouseState;

            // True only in the frame where a gamepad that was connected is now missing, which
            // pauses the game just as the pause keys do.
            bool gamePadUnplugged = !gamepadState.IsConnected && input.GamePadWasConnected;

            if (pauseAction.Evaluate(input) || gamePadUnplugged)
            {

                ScreenManager.AddScreen(new PauseMenuScreen());
            }
            else
            {

                // Tower Shortcut
                if (shortcutTowerSelection.Evaluate(input))
                {
                    // Q, W and E map to entries 0 to 2, and A, S and D to entries 3 to 5; if
                    // several are held, the first in that order wins, so W plus D selects 1.
                    int index = 0;
                    if (keyboardState.IsKeyDown(Keys.Q))
                        index = 0;
                    else if (keyboardState.IsKeyDown(Keys.W))
                        index = 1;
                    else if (keyboardState.IsKeyDown(Keys.E))
                        index = 2;
                    else if (keyboardState.IsKeyDown(Keys.A))
                        index = 3;
                    else if (keyboardState.IsKeyDown(Keys.S))
                        index = 4;
                    else if (keyboardState.IsKeyDown(Keys.D))
                        index = 5;

                    dashboard.SelectBuyTableEntry(index);
                }

                // Upgrade and sell apply only to the tower selected on the dashboard and do
                // nothing when none is selected.
                if (upgradeTower.Evaluate(input) && dashboard.SelectedTower != null)
                {
                    player.UpgradeTower(dashboard.SelectedTower);
                }

                if (sellTower.Evaluate(input) && dashboard.SelectedTower != null)
                {
                    player.RemoveTower(dashboard.SelectedTower);
                    // After a sale the selection and dashboard state are cleared, so the dashboard
                    // no longer points at the removed tower.
                    dashboard.SelectedTower = null;
                    dashboard.State = DashboardState.none;
                }


                //Only places a tower if the mouse is on the big board
                bool mouseonmap = new Rectangle(300, 0, map.Width * Block.BlockWidth, map.Height * Block.BlockHeight).Contains(new Point(mouseState.X, mouseState.Y));
                //Looks for a Tower that should be buildt
                if (dashboard.ChosenTower != null && input.IsLeftClick())
                {
                    // Only buys a tower if enough money is available in the current player's account.
                    if (mouseonmap && dashboard.ChosenTower.Preis <= player.Money)
                    {
                        // Screen pixels become tile indices by removing the render origin and
                        // dividing by the block size; with the origin at 300 and a block width of
                        // 32, mouse X 365 gives column (365-300)/32 = 2.
                        int i = (mouseState.X - (int)map.RenderRoot.X) / Block.BlockWidth;
                        int j = (mouseState.Y - (int)map.RenderRoot.Y) / Block.BlockHeight;

                        // Money is taken and paths are recomputed only when PlaceTower reports
                        // success, so a refused spot costs nothing.
                        if (player.PlaceTower(dashboard.ChosenTower, new Vector2(i, j)))
                        {
                            waves.UpdatePaths();
                            player.Money -= dashboard.ChosenTower.Preis;

                            // do not deselect the tower when you want to build multiple towers
                            if (keyboardState.IsKeyUp(Keys.LeftControl) && keyboardState.IsKeyUp(Keys.RightControl) )
                            {
                                dashboard.ChosenTower = null;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        public override void Update(GameTime gameTime,
                                    bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base class is told the screen is not covered, so the gameplay screen stays shown
            // under the pause menu; the real flag still drives pauseAlpha below.
            base.Update(gameTime, otherScreenHasFocus, false);


            // Gradually fade in or out depending on whether we are covered by the pause screen.
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + 1f / 32, 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - 1f / 32, 0);

            // Everything below runs only while active, so a covering menu freezes messages,
            // creeps, towers, particles, scrolling and the play timer.
            if (IsActive)
            {
                // Gets GraphicsDevice
                GraphicsDevice graphics = ScreenManager.GraphicsDevice;
                
                // Gets MouseState
                MouseState mouseState = Mouse.GetState();

                Globals.MessageSystem.Update(gameTime);

                dashboard.Update();


                #region Map Scrolling

                //Left field
                if (new Rectangle(0, 10, 10, graphics.Viewport.Height - 20).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.X = map.X + 8;
                }

                //Left upper corner
                if (new Rectangle(0, 0, 10, 10).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.X = map.X + 8;
                    map.Y = map.Y + 8;
                }

                //Upper Field
                if (new Rectangle(10, 0, graphics.Viewport.Width - 20, 10).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.Y = map.Y + 8;
                }

                //Right Upper Corner
                if (new Rectangle(graphics.Viewport.Width - 10, 0, 10, 10).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.X = map.X - 8;
                    map.Y = map.Y + 8;
                }

                // Right Field
                if (new Rectangle(graphics.Viewport.Width - 10, 10, 10, graphics.Viewport.Height - 20).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.X = map.X - 8;
                }

                // Right bottom corner
                if (new Rectangle(graphics.Viewport.Width - 10, graphics.Viewport.Height - 10, 10, 10).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.X = map.X - 8;
                    map.Y = map.Y - 8;
                }

                //Lower field
                if (new Rectangle(10, graphics.Viewport.Height - 10, graphics.Viewport.Width - 20, 10).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.Y = map.Y - 8;
                }

                //Left lower corner
                if (new Rectangle(0, graphics.Viewport.Height - 10, 10, 10).Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    map.X = map.X + 8;
                    map.Y = map.Y - 8;
                }

                // The clamps run in this order, so for an axis where the map is smaller than the
                // viewport, the later lower bound overrides the earlier upper bound.
                if (map.RenderRoot.X > 300)
                {
                    map.X = 300;
                }

                if (map.Y > 0)
                {
                    map.Y = 0;
                }

                // Keeps the map's right edge from moving inside the viewport; with a 1280 px
                // viewport and a map 50 blocks of 32 px wide, X stops at 1280 - 1600 = -320.
                if (map.X < graphics.Viewport.Width - map.Width * Block.BlockWidth)
                {
                    map.X = graphics.Viewport.Width - map.Width * Block.BlockWidth;
                }

                if (map.Y < graphics.Viewport.Height - map.Height * Block.BlockHeight)
                {
                    map.Y = graphics.Viewport.Height - map.Height * Block.BlockHeight;
                }
                #endregion

                // The player is updated against the waves before the waves advance in this frame.
                player.Update(gameTime, waves);

                waves.Update(gameTime);

                Globals.ParticleSystem.Update(gameTime);

                // increase played time
                PlayedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }


        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw order sets layering: map, particles, towers, creeps, messages, and finally the
            // dashboard on top.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                               Color.Black, 0, 0);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            
            map.Draw(spriteBatch);

            Globals.ParticleSystem.Draw(gameTime, spriteBatch);

            player.Draw(spriteBatch, dashboard.ChosenTower, IsActive);

            waves.Draw(spriteBatch, smallfont);

            Globals.MessageSystem.Draw(spriteBatch);

            dashboard.Draw(spriteBatch);

            spriteBatch.End();

            // If the game is transitioning between "on" and "off" or if the pause menu is
            // active, fade out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // When fully transitioned on, TransitionAlpha is 1 and the first term is 0, so a
                // full pause (pauseAlpha 1) gives Lerp(0, 1, 0.5) = 0.5, half black.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
        #endregion
    }
}
