/*
 * Lists stored high scores for one map at a time, showing rank, score, coloured name, avatar and
 * time. Activate reads all entries once and builds the sorted list of map names. It then downloads
 * small avatars into AvatarCache. FetchData filters and sorts the entries for chosenMap into Data.
 * Key presses through the static InputEvent.KeyDown, the mouse wheel and the two arrow buttons
 * move first_visible or switch chosenMap, and each switch calls FetchData again. Draw reads
 * first_visible and Data to paint rows 40 pixels apart, starting at y 100.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using System.Net;
using System.Globalization;

namespace PokeTD
{
    class HighscoreScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        Texture2D backgroundTexture, backgroundLayer;

        InputAction inputExit;
        InputAction scrollUp, scrollDown;

        SpriteFont font;
        SpriteFont smallfont;

        /// <summary>
        /// Holds a map name without the "map:" prefix. Activate replaces it with the first entry of
        /// Maps when any maps exist.
        /// </summary>
        string chosenMap = "TestmapSmall";

        /// <summary>
        /// -1 means no arrow is hovered, 0 means the left arrow and 1 means the right arrow; Draw
        /// picks textures from this.
        /// </summary>
        int ScrollButtonHovered = -1;

        /// <summary>
        /// Index into Data of the top drawn row; the scroll code keeps it within 0 to Data.Length -
        /// 1, or 0 when Data is empty.
        /// </summary>
        int first_visible;

        /// <summary>
        /// AllData is every loaded entry; Data is the subset for chosenMap, highest score first.
        /// </summary>
        HighscoreEntry[] AllData, Data;
        string[] Maps;
        /// <summary>
        /// Keyed by user_id and filled during Activate; a user with no key gets no avatar drawn.
        /// </summary>
        Dictionary<int, Texture2D> AvatarCache;


        #region ScrollButtons
        Texture2D ScrollButtonLeft, ScrollButtonLeftDisabled, ScrollButtonRight, ScrollButtonRightDisabled;
        #endregion

        #endregion

        #region Initialization
        public HighscoreScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            AvatarCache = new Dictionary<int, Texture2D>();

            inputExit = new InputAction(new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Escape }, true);

            scrollUp = new InputAction(new Buttons[] { Buttons.LeftThumbstickUp, Buttons.DPadUp }, new Keys[] { Keys.Up }, false);
            scrollDown = new InputAction(new Buttons[] { Buttons.LeftThumbstickDown, Buttons.DPadDown }, new Keys[] { Keys.Down }, false);

            // The handler reads ScreenManager, Data and Maps, which only exist after Activate has
            // run.
            InputEvent.KeyDown += new KeyEventHandler(InputEvent_KeyDown);
        }

        void InputEvent_KeyDown(object sender, KeyEventArgs e)
        {
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            int count = Data.Length;
            // The list area is the viewport height minus 200 px, with 40 px per row. Example: at
            // height 600, 400 px fit 10 rows, so 12 entries (480 px) make the list scrollable and
            // PageDown moves 10 rows.
            bool isScrollbarVisible = count * 40 > viewport.Height - 200;
            int visible_items = (viewport.Height - 200) / 40;

            if (isScrollbarVisible)
            {
                switch (e.KeyCode)
                {
                    case Keys.Down:
                        first_visible++;
                        break;
                    case Keys.Up:
                        first_visible--;
                        break;
                    case Keys.Home:
                        first_visible = 0;
                        break;
                    case Keys.End:
                        // End puts the last entry at the top rather than scrolling by a page.
                        first_visible = Data.Length - 1;
                        break;
                    case Keys.PageDown:
                        first_visible += visible_items;
                        break;
                    case Keys.PageUp:
                        first_visible -= visible_items;
                        break;
                }

            }

            // The clamp runs even when no scrolling happened. With empty Data the first line sets
            // -1 and the second resets it to 0, so their order matters.
            if (first_visible >= Data.Length) first_visible = Data.Length - 1;
            if (first_visible < 0) first_visible = 0;

            //Change Map
            int index = Array.IndexOf(Maps, chosenMap);
            switch (e.KeyCode)
            {
                case Keys.Left:
                    if(index > 0){
                        chosenMap = Maps[index - 1];
                        FetchData();
                    }
                    break;
                case Keys.Right:
                    if(index < Maps.Length - 1){
                        chosenMap = Maps[index + 1];
                        FetchData();
                    }
                    break;
            }

        }

        #endregion

        #region Load & Unload

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        /// 
        public override void Activate(bool instancePreserved)
        {
            
            if (!instancePreserved)
            {
                // A screen-owned ContentManager lets Unload release this screen's assets without
                // touching the game's shared content.
                if (content == null)
                {
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
                }

                font = content.Load<SpriteFont>("SegoeUIMono");
                smallfont = content.Load<SpriteFont>("Smallfont");
                backgroundTexture = content.Load<Texture2D>("Menu/background");
                backgroundLayer = new Texture2D(ScreenManager.Game.GraphicsDevice, 1, 1);
                // A one-pixel, dark, translucent blue texture is stretched in Draw into the panel
                // behind the list.
                backgroundLayer.SetData<Color>(new Color[] { new Color(0, 0, 20, 200) });

                ScrollButtonLeft = content.Load<Texture2D>("Menu/scroll_left");
                ScrollButtonLeftDisabled = content.Load<Texture2D>("Menu/scroll_left_grey");
                ScrollButtonRight = content.Load<Texture2D>("Menu/scroll_right");
                ScrollButtonRightDisabled = content.Load<Texture2D>("Menu/scroll_right_grey");

                // All entries are read once here; switching maps later only re-filters this array.
                AllData = Highscore.getHighscore();

                // Sorting by the full tag and then stripping the prefix gives an alphabetical list
                // of names. Example: "map:Forest", "map:Cave", "map:TestmapSmall", "map:Cave"
                // becomes ["Cave", "Forest"]; test maps and untagged entries are dropped.
                Maps = AllData.OrderBy(entry => entry.highscore_data)
                    .Where(entry => entry.highscore_data != null && entry.highscore_data.StartsWith("map:") && !entry.highscore_data.StartsWith("map:Testmap"))
                    .Select(entry => entry.highscore_data.Replace("map:", "")).Distinct().ToArray();

                // With no maps, chosenMap keeps its default, which Maps excludes, and FetchData
                // then selects that map's entries.
                if (Maps.Length > 0) chosenMap = Maps[0];
                FetchData();

                // Downloads run one at a time per distinct user_id with a non-empty avatar name,
                // and synchronously inside Activate.
                foreach (HighscoreEntry he in AllData)
                {
                    if (!AvatarCache.ContainsKey(he.user_id) && he.user_avatar_mini != "")
                    {
                        //Fetch Image
                        try
                        {
                            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create((Environment.GetEnvironmentVariable("PRIRETO_AVATAR_URL") ?? "http://files.example/user/avatare/") + he.user_avatar_mini);
                            using WebResponse response = webRequest.GetResponse();
                            using Stream imageStream = response.GetResponseStream();
                            // The response is copied into memory and rewound to position 0, so
                            // Texture2D.FromStream reads the image from its start.
                            MemoryStream ms = new MemoryStream();
                            imageStream.CopyTo(ms);
                            ms.Position = 0;
                            Texture2D tex = Texture2D.FromStream(ScreenManager.GraphicsDevice, ms);
                            // The cache is only written when the download and decode succeed. A
                            // failure goes to the empty catch, leaving the user uncached so no
                            // avatar is drawn.
                            AvatarCache[he.user_id] = tex;
                        }
                        catch (Exception e) { }
                    }
                }

                first_visible = 0;

                // once the load has finished, we use ResetElapsedTime to tell the game's
                // timing mechanism that we have just finished a very long frame, and that
                // it should not try to catch up.
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void Unload()
        {
            // Releases the fonts and textures loaded through this screen's own ContentManager, the
            // textures built here, and the key handler added in the constructor.
            content.Unload();
            backgroundLayer.Dispose();
            foreach (Texture2D avatar in AvatarCache.Values)
                avatar.Dispose();
            InputEvent.KeyDown -= new KeyEventHandler(InputEvent_KeyDown);
        }


        #endregion

        #region Update and Draw

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            MouseState mouseState = input.CurrentMouseState;

            if (inputExit.Evaluate(input))
            {
                ExitScreen();
            }

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            int count = Data.Length;
            
            // Same visibility test as the key handler: total row height against the viewport
            // height minus 200.
            bool isScrollbarVisible = count * 40 > viewport.Height - 200;
            if (!isScrollbarVisible)
            {
                // When everything fits, the list is pinned to the top so earlier scrolling leaves
                // no gap.
                first_visible = 0;
            }
            else
            {
                // Check mouse wheel.
                int delta = mouseState.ScrollWheelValue - input.LastMouseState.ScrollWheelValue;
                // Any wheel movement scrolls exactly one row per frame, whatever its size.
                // Example: a delta of +120 lowers first_visible by 1.
                if (delta > 0) first_visible--;
                if (delta < 0) first_visible++;

                if (first_visible >= Data.Length) first_visible = Data.Length - 1;
                if (first_visible < 0) first_visible = 0;
            }

            int index = Array.IndexOf(Maps, chosenMap);

            // These hit boxes match where Draw places the arrows: 40 px in from each edge at y 55.
            // Clicking cannot step past either end of Maps.
            if (new Rectangle(40, 55, 20, 20).Contains(mouseState.X, mouseState.Y))
            {
                ScrollButtonHovered = 0;
                if (input.IsLeftClick() && index > 0) {
                    chosenMap = Maps[index - 1];
                    FetchData();
                }
            }
            else if (new Rectangle(viewport.Width - 60, 55, 20, 20).Contains(mouseState.X, mouseState.Y))
            {
                ScrollButtonHovered = 1;
                if (input.IsLeftClick() && index < Maps.Length - 1) {
                    chosenMap = Maps[index + 1];
                    FetchData();
                }
            }else{
                ScrollButtonHovered = -1;
            }


        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);
        }


        /// <summary>
        /// Draw animated menu screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Clears the render target before the full-screen background is drawn over it.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.CornflowerBlue, 0, 0);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle safeArea = new Rectangle(0, 0, viewport.Width, viewport.Height);

            // The background colour uses TransitionAlpha for each RGB channel, so the image
            // brightens and dims with the screen transition.
            spriteBatch.Draw(backgroundTexture, safeArea, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            // The panel starts at (20, 50) and is 40 px narrower and 160 px shorter than the
            // viewport.
            spriteBatch.Draw(backgroundLayer, new Rectangle(20, 50, viewport.Width - 40, viewport.Height - 160), Color.White);

            int index = Array.IndexOf(Maps, chosenMap);
            // An arrow is drawn only when a neighbouring map exists in that direction. While
            // hovered, it uses the grey texture.
            if (index > 0)
            {
                spriteBatch.Draw(ScrollButtonHovered == 0 ? ScrollButtonLeftDisabled : ScrollButtonLeft,
                    new Rectangle(40, 55, 20, 20), Color.White); 
            }
            if (index < Maps.Length - 1)
            {
                spriteBatch.Draw(ScrollButtonHovered == 1 ? ScrollButtonRightDisabled : ScrollButtonRight,
                    new Rectangle(viewport.Width - 60, 55, 20, 20), Color.White); 
            }

            // The title is centred by subtracting half its measured width from half the viewport
            // width.
            int w = (int)font.MeasureString("Karte: " + chosenMap.Replace("map:", "")).X;
            spriteBatch.DrawString(font, "Karte: " + chosenMap.Replace("map:", ""), new Vector2(viewport.Width / 2 - w / 2, 55), Color.White);

            int y = 100;
            // Rows are drawn from first_visible while y stays below height - 100 and entries
            // remain. At height 600, y runs from 100 to 460, giving 10 rows, which matches the
            // page size used by the key handler.
            for (int i = (first_visible > 0) ? first_visible : 0; y < viewport.Height - 100 && i < Data.Length; y += 40, i++)
            {
                HighscoreEntry he = Data[i];

                // The guest name is the default. Entries with user_id above 1 use the account
                // username instead, and all others get the guest suffix.
                String username = he.highscore_guestname;
                //user_id == -1 => Gustentry
                if(he.user_id > 1){
                    // fetch User information
                    username = he.username;
                }else{
                    username += " (Gast)";
                }

                // Columns sit at x 40 (rank), 75 (score), 165 (avatar, raised 9 px), 200 (name)
                // and 500 (time). The rank is i + 1, so it is the position within the whole map
                // list, not within the visible rows.
                spriteBatch.DrawString(font, (i + 1).ToString() + ".", new Vector2(40, y), Color.White);
                spriteBatch.DrawString(font, he.highscore_score.ToString(), new Vector2(75, y), Color.White);
                spriteBatch.DrawString(font, username, new Vector2(200, y), GetColor(he.user_colour));
                if (AvatarCache.ContainsKey(he.user_id))
                {
                    spriteBatch.Draw(AvatarCache[he.user_id], new Vector2(165, y - 9), Color.White);
                }
                spriteBatch.DrawString(font, GetTime(he.highscore_log_time), new Vector2(500, y), Color.White);
            }

            spriteBatch.End();
        }

        private Color GetColor(String c)
        {
            // An empty colour falls back to grey "666666"; text that does not parse as hex falls
            // back to white.
            if (c == "") c = "666666";
            int t;
            if (!int.TryParse(c, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out t)) { return Color.White; }

            // Splits a 0xRRGGBB value into its channels. Example: "FF8000" gives (255, 128, 0).
            return new Color(t >> 16, (t >> 8) & 0xFF, t & 0xFF);
        }

        private String GetTime(int time)
        {
            // The value is treated as seconds since 1970-01-01 00:00. No time-zone conversion is
            // applied, and the current culture's short formats are used. Example: 86400 gives
            // midnight one day after that start.
            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            dt = dt.AddSeconds(time);

            return dt.ToShortDateString() + ", " + dt.ToShortTimeString();
        }

        #endregion

        #region Data processing

        private void FetchData()
        {
            // Only entries tagged exactly "map:" plus chosenMap are kept. OrderByDescending is
            // stable, so equal scores keep their order from AllData.
            Data = AllData.OrderByDescending(entry => entry.highscore_score)
                          .Where(entry => entry.highscore_data != null && entry.highscore_data == "map:" + chosenMap).ToArray();
        }

        #endregion

    }

}
