/*
 * Collects a short line of typed text in a centred popup and hands it to listeners. Characters
 * arrive through the static InputEvent events, which are subscribed in the constructor and removed
 * in Unload, so editing happens outside HandleInput. CharEntered appends allowed characters up to
 * the length limit, and KeyPressed removes the last one on Backspace. HandleInput then raises
 * Accepted or Cancelled with the current text and exits. Draw shows the prompt and the typed text
 * on two lines inside one gradient box.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    
    /// <summary>
    /// Carries the typed text to Accepted and Cancelled listeners; the same type serves both
    /// events.
    /// </summary>
    class InputEventArgs : EventArgs
    {
        public string Text;
        public InputEventArgs(string text)
        {
            this.Text = text;
        }
    }

    /// <summary>
    /// A popup screen that asks the user to type in a line of text.
    /// </summary>
    class InputBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D gradientTexture;
        /// <summary>
        /// -1 means no limit; any value of 0 or more caps how many characters CharEntered will
        /// append.
        /// </summary>
        int maxlen = -1;

        /// <summary>
        /// Must not be null, because CharEntered and KeyPressed read its Length; the short
        /// constructor passes an empty string.
        /// </summary>
        string text;

        InputAction menuSelect;
        InputAction menuCancel;
        #endregion

        #region Events

        public event EventHandler<InputEventArgs> Accepted;
        public event EventHandler<InputEventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor with an empty default text and no length limit.
        /// </summary>
        public InputBoxScreen(string message)
            : this(message, "", -1)
        {
        }

        /// <summary>
        /// Constructor lets the caller specify a default text and a maximum
        /// length (-1 for no limit).
        /// </summary>
        public InputBoxScreen(string message, string defaulttext, int len)
        {
            // The default text is editable like typed text: Backspace can remove it and the length
            // cap counts it.
            this.text = defaulttext;
            this.message = message;
            IsPopup = true;
            maxlen = len;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            // Only Enter accepts and only Escape cancels here, so Space and Backspace stay free
            // for typing and deleting.
            menuSelect = new InputAction(new Buttons[] { Buttons.A, Buttons.Start }, new Keys[] { Keys.Enter }, true);
            menuCancel = new InputAction(new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Escape }, true);
            // These are static events, so the handlers stay attached, and this screen stays
            // referenced, until Unload removes them.
            InputEvent.CharEntered += new CharEnteredHandler(CharEntered);
            InputEvent.KeyDown += new KeyEventHandler(KeyPressed);
            
        }

        /// <summary>
        /// The length check runs before the character filter. Example: with maxlen 3 and text
        /// "abc", every further character is ignored.
        /// </summary>
        void CharEntered(object sender, CharacterEventArgs e)
        {
            if (maxlen > -1 && text.Length >= maxlen)
            {
                return;
            }

            // Only characters in this fixed list are appended; IndexOf returns -1 for anything
            // else. The list has no control characters, so Backspace's character is dropped here
            // and deletion is left to KeyPressed.
            if ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ1234567890 !()=üöäüÜÖÄß?-_@."
                .IndexOf(e.Character) == -1) {
                    return;
            }

            text += e.Character;
        }

        void KeyPressed(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Back)
            {
                // Backspace on empty text leaves it unchanged instead of calling Remove with a
                // negative index.
                if (text.Length > 0)
                {
                    // Drops the last character, so "abc" becomes "ab".
                    text = text.Remove(text.Length - 1, 1);
                }
            }
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent InputBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {
                ContentManager content = ScreenManager.Game.Content;

                gradientTexture = content.Load<Texture2D>("Menu/gradient");
            }
        }

        /// <summary>
        /// A newly built delegate compares equal to the one added in the constructor (same target
        /// and method), so these lines detach the original handlers.
        /// </summary>
        public override void Unload()
        {
            InputEvent.CharEntered -= new CharEnteredHandler(CharEntered);
            InputEvent.KeyDown -= new KeyEventHandler(KeyPressed);
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the input box.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            // The return skips the cancel check, so one frame can raise only one of the two
            // events.
            if (menuSelect.Evaluate(input))
            {
                if (Accepted != null)
                    Accepted(this, new InputEventArgs(text));

                ExitScreen();
                return;
            }
            else if (menuCancel.Evaluate(input))
            {

                if (Cancelled != null)
                    Cancelled(this, new InputEventArgs(text));

                ExitScreen();
            }
        }


        #endregion

        #region Draw

        /// <summary>
        /// Draws the input box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            // The prompt and the text are measured together every frame, so the box grows as the
            // player types.
            Vector2 textSize = font.MeasureString(message + "\n" + text);
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            Color color = Color.White * TransitionAlpha;

            // Draw the message box text.
            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message + "\n" + text, textPosition, color);
            spriteBatch.End();
        }


        #endregion
    }
}
