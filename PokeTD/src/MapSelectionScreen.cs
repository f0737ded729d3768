/*
 * Lists playable maps as menu entries and draws a scaled preview of the selected one. On a fresh
 * activation it looks for *.map resource files in a Maps folder relative to the working directory
 * and in PokeTD\Maps under the user's personal folder. Each map is loaded along with its tile
 * textures; only maps with a non-empty walking path are kept, with one entry each, so entry
 * indices match AvailableMaps. Choosing an entry stops the music and passes that map to a new
 * GameplayScreen through LoadingScreen. Draw rebuilds the preview texture every frame and disposes
 * it afterwards.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PokeTD
{
    class MapSelectionScreen : MenuScreen
    {
        /// <summary>
        /// Kept in the same order as MenuEntries, so SelectedEntry indexes both lists.
        /// </summary>
        List<Map> AvailableMaps = new List<Map>();
        ContentManager content;
        Texture2D previewbg;

        public MapSelectionScreen()
            : base("")
        {
        }

        public override void Activate(bool instancePreserved)
        {
            base.Activate(instancePreserved);

            // Map search and entry creation happen only on a fresh activation; Unload releases the
            // content manager created here.
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                FindMaps();
                
                foreach (Map m in AvailableMaps)
                {
                    MenuEntry entry = new MenuEntry(m.Name);
                    entry.Selected += MapEntrySelected;
                    MenuEntries.Add(entry);
                }

                // A single white pixel. Draw tints it black to make the frame around the preview.
                previewbg = new Texture2D(ScreenManager.GraphicsDevice,1,1);
                previewbg.SetData<Color>(new[] { Color.White });
            }
        }

        public override void Unload()
        {
            content.Unload();
        }

        private void MapEntrySelected(object sender, EventArgs e)
        {
            Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
            Globals.mediaPlaying = false;
            // Relies on AvailableMaps and MenuEntries sharing the same indices.
            LoadingScreen.Load(ScreenManager, true, new GameplayScreen(AvailableMaps[SelectedEntry]));
        }

        /// <summary>
        /// Searches subdirectories as well and returns quietly if the folder is missing. Each file
        /// is opened twice: once for its textures and once by the Map constructor. A map whose end
        /// can only be reached by flying is dropped, since only DefaultPath is checked.
        /// </summary>
        private void FindMaps(string directory)
        {
            System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(directory);

            //no map data found at all
            if (!dirInfo.Exists)
            {
                return;
            }
            else
            {
                
                System.IO.FileInfo[] fileList = dirInfo.GetFiles("*.map", System.IO.SearchOption.AllDirectories);

                foreach (System.IO.FileInfo fi in fileList)
                {
                    List<Texture2D> tileSet = loadTileset(fi.FullName);
                    Map map = new Map(new Vector2(0,0), tileSet, fi.FullName);
                    if (map.DefaultPath.Count > 0)
                    {
                        AvailableMaps.Add(map);
                    }
                }
            }
        }

        private void FindMaps()
        {
            FindMaps("Maps");
            // The two paths are joined with backslashes, matching the layout of a Windows personal
            // (Documents) folder.
            FindMaps(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PokeTD\\Maps");
        }

        /// <summary>
        /// Loads every resource of type "png", keyed by resource name, then orders them by the
        /// names "0", "1" and so on up to the count minus one. The position in the list becomes the
        /// tile ID. The names must therefore run from 0 with no gaps, or the dictionary lookup
        /// throws.
        /// </summary>
        private List<Texture2D> loadTileset(string path)
        {
            Dictionary<string, Texture2D> tileset = new Dictionary<string, Texture2D>();

            using System.Resources.ResourceReader reader = new System.Resources.ResourceReader(path);
            System.Collections.IDictionaryEnumerator en = reader.GetEnumerator();

            while (en.MoveNext())
            {
                byte[] data;
                string type;
                string ID = (string)en.Key;
                reader.GetResourceData(ID, out type, out data);
                if (type.Equals("png"))
                {
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(data);
                    tileset.Add(ID, Texture2D.FromStream(ScreenManager.GraphicsDevice, ms));

                }
            }

            List<Texture2D> texture2Ds = new List<Texture2D>();

            for (int i = 0; i < tileset.Count; i++)
            {
                texture2Ds.Add(tileset["" + i]);
            }

            return texture2Ds;

        }

        protected override void UpdateMenuEntryLocations()
        {
            // Squaring TransitionPosition makes the slide start slowly. Entries move up to 256
            // pixels left while transitioning on and up to 512 pixels right otherwise. For
            // example, a position of 0.5 gives 0.25, so on the way in x = 30 - 64 = -34.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // Entries are stacked from y=300, each one below the last by that entry's height.
            Vector2 position = new Vector2(0f, 300);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                MenuEntry menuEntry = MenuEntries[i];

                position.X = 30;
                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                // set the entry's position
                menuEntry.Position = position;

                // move down for the next entry the size of this entry
                position.Y += menuEntry.GetHeight(this);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (IsActive && AvailableMaps.Count > 0)
            {
                GraphicsDevice device = ScreenManager.GraphicsDevice;
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

                // The widest entry sets how much room on the left is reserved for the menu.
                int maxWidth = 0;

                foreach (MenuEntry entry in MenuEntries)
                {
                    int width = entry.GetWidth(this);
                    if (width > maxWidth)
                        maxWidth = width;
                }

                Texture2D previewTex = AvailableMaps[SelectedEntry].DrawToTexture(device);

                // Compares the preview with the free area: below y=300 with 10 pixels of margin,
                // and right of the menu with 75 pixels plus the widest entry. Rounding the larger
                // ratio up shrinks the preview by a whole-number factor and never enlarges it. For
                // example, a 1280x960 map in a 1280x720 viewport with a 200-pixel menu gives
                // ratios 2.34 and 1.27, so the factor is 3 and the preview is 426x320.
                float ratioY = (float)previewTex.Height / (device.Viewport.Height - (300+10));
                float ratioX = (float)previewTex.Width / (device.Viewport.Width - (75 + maxWidth));

                int ratio = (int)Math.Ceiling(Math.Max(ratioX, ratioY));

                spriteBatch.Begin();
                // A rectangle one pixel larger on every side, drawn black behind the preview as a
                // border. The preview's right edge sits 30 pixels from the viewport's right edge.
                spriteBatch.Draw(previewbg, new Rectangle(device.Viewport.Width - previewTex.Width / ratio - 30-1, 300-1, previewTex.Width / ratio+2, previewTex.Height / ratio+2), Color.Black);
                spriteBatch.Draw(previewTex, new Rectangle(device.Viewport.Width - previewTex.Width / ratio - 30, 300, previewTex.Width / ratio, previewTex.Height / ratio), Color.White);
                spriteBatch.End();

                // The preview is built and discarded on every frame, so the texture does not
                // outlive the draw call.
                previewTex.Dispose();
            }

            // The base menu is drawn after the preview, so the entries appear on top of it.
            base.Draw(gameTime);
        }
    }
}
