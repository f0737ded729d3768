/*
 * A screen with a title and a list of entries: Up and Down move the selection, Enter or Space
 * selects the entry, Esc cancels, which leaves the screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    /// <summary>
    /// Subclasses add entries in their constructor through MenuEntries. HandleInput only moves the
    /// index or calls OnSelectEntry or OnCancel, while Update and Draw pass each entry a selected
    /// flag that is true only for that index while the screen is active. Entry positions are
    /// recomputed in every Draw from TransitionPosition, so the entries and the title slide along
    /// with the fade.
    /// </summary>
    abstract class MenuScreen : GameScreen
    {
        #region Fields

        List<MenuEntry> menuEntries = new List<MenuEntry>();
        int selectedEntry = 0;
        string menuTitle;

        /// <summary>
        /// All four act on a new press only, so a held key moves the selection one step and not
        /// once a frame.
        /// </summary>
        InputAction menuUp;
        InputAction menuDown;
        InputAction menuSelect;
        InputAction menuCancel;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the list itself, not a copy, so subclasses fill it directly.
        /// </summary>
        protected IList<MenuEntry> MenuEntries
        {
            get { return menuEntries; }
        }

        protected int SelectedEntry
        {
            get { return selectedEntry; }
        }

        #endregion

        #region Initialization

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            menuUp = new InputAction(new[] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new[] { Keys.Up }, true);
            menuDown = new InputAction(new[] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new[] { Keys.Down }, true);
            menuSelect = new InputAction(new[] { Buttons.A, Buttons.Start }, new[] { Keys.Enter, Keys.Space }, true);
            menuCancel = new InputAction(new[] { Buttons.B, Buttons.Back }, new[] { Keys.Escape }, true);
        }

        #endregion

        #region Handle Input

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (menuUp.Evaluate(input))
            {
                // Wraps around: with five entries, Up at 0 gives -1 and then 4, and Down at 4
                // gives 5 and then 0.
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;
            }

            if (menuDown.Evaluate(input))
            {
                selectedEntry++;
                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;
            }

            // Select is checked first, so if Enter and Esc are both newly pressed in one frame
            // only the entry is selected.
            if (menuSelect.Evaluate(input))
                OnSelectEntry(selectedEntry);
            else if (menuCancel.Evaluate(input))
                OnCancel();
        }

        protected virtual void OnSelectEntry(int entryIndex)
        {
            menuEntries[entryIndex].OnSelectEntry();
        }

        /// <summary>
        /// With the 0.5 s TransitionOffTime set in the constructor, ExitScreen fades the menu off
        /// and the manager removes it when the fade ends.
        /// </summary>
        protected virtual void OnCancel()
        {
            ExitScreen();
        }

        /// <summary>
        /// OnCancel as a Selected handler of a menu entry.
        /// </summary>
        protected void OnCancel(object sender, EventArgs e)
        {
            OnCancel();
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Stacks the entries in the middle of the screen; they slide in and out with the
        /// transition.
        /// </summary>
        protected virtual void UpdateMenuEntryLocations()
        {
            // Squaring makes the slide slow down as the screen nears fully on: at position 0.5 the
            // offset is 0.25, which moves an entry 64 px left while fading on or 128 px right
            // otherwise; at 0 it adds nothing.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            Vector2 position = new Vector2(0f, 175f);

            foreach (MenuEntry menuEntry in menuEntries)
            {
                // Centres each entry by its own width; Y only grows, so the entries stack downward
                // from 175 in list order.
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - menuEntry.GetWidth(this) / 2;

                if (ScreenState == ScreenState.TransitionOn)
                    position.X -= transitionOffset * 256;
                else
                    position.X += transitionOffset * 512;

                menuEntry.Position = position;

                position.Y += menuEntry.GetHeight(this);
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // When another screen has the focus IsActive is false, so no entry is shown as
            // selected.
            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Update(this, IsActive && i == selectedEntry, gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            UpdateMenuEntryLocations();

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin();

            for (int i = 0; i < menuEntries.Count; i++)
                menuEntries[i].Draw(this, IsActive && i == selectedEntry, gameTime);

            // The title slides up as the screen transitions off.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            // The origin is half the title's size, so titlePosition is the title's centre and the
            // 1.25 scale grows around it; fully off, the centre sits at 80 - 100 = -20.
            Vector2 titlePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, 80);
            Vector2 titleOrigin = font.MeasureString(menuTitle) / 2;
            titlePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(font, menuTitle, titlePosition, Color.White * TransitionAlpha, 0,
                                   titleOrigin, 1.25f, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        #endregion
    }
}
