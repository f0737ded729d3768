/*
 * Shows a centred popup over the darkened screens beneath it, and plays an optional song. Every
 * constructor ends up in the one that takes includeUsageText. HandleInput raises Accepted or
 * Cancelled and then exits the screen. When the usage text is left out, the box is info-only, and
 * any left click or newly pressed key also accepts it. Activate must run before Draw, because it loads
 * the gradient texture that Draw stretches behind the measured message.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Threading;

namespace PokeTD
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// The text that is drawn and measured, including the appended usage lines when they were
        /// requested.
        /// </summary>
        string message;
        Texture2D gradientTexture;
        /// <summary>
        /// True only when the usage text was omitted; it makes any key or left click count as
        /// accepting.
        /// </summary>
        bool isInfoOnly;
        /// <summary>
        /// Draw runs every frame, so this flag makes sure the song is started at most once per
        /// instance.
        /// </summary>
        bool SoundPlayed = false;

        InputAction menuSelect;
        InputAction menuCancel;
        /// <summary>
        /// Null means the box stays silent; only the Song constructor sets it.
        /// </summary>
        Song playEff = null;
        #endregion

        #region Events

        /// <summary>
        /// Listeners run before ExitScreen is called, in the same HandleInput pass.
        /// </summary>
        public event EventHandler<EventArgs> Accepted;
        public event EventHandler<EventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true)
        {
        }

        /// <summary>
        /// Chains to the usage-text constructor first, so a box that plays a song always shows the
        /// Enter/Esc prompt.
        /// </summary>
        public MessageBoxScreen(string message, Song play) : this(message, true)
        {
            playEff = play;
        }


        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            // Each line starts with a newline, so the prompt sits on its own lines below the
            // message and is included in the measured box size.
            const string usageText = "\nEnter = OK" +
                                     "\nEsc = Abbrechen";

            if (includeUsageText)
                this.message = message + usageText;
            else
                this.message = message;

            IsPopup = true;
            // Without the key prompt the box has no stated way to close, so it is made dismissable
            // by any input instead.
            isInfoOnly = !includeUsageText;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            // Space and Enter accept, Escape and Back cancel, with matching gamepad buttons.
            menuSelect = new InputAction(new Buttons[] { Buttons.A, Buttons.Start }, new Keys[] { Keys.Space, Keys.Enter }, true);
            menuCancel = new InputAction(new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Escape, Keys.Back }, true);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void Activate(bool instancePreserved)
        {
            // A preserved instance already holds its texture, so the load happens only on first
            // activation.
            if (!instancePreserved)
            {
                ContentManager content = ScreenManager.Game.Content;

                gradientTexture = content.Load<Texture2D>("Menu/gradient");
            }
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {

            // Select is tested before cancel, so if both match in one frame only Accepted fires.
            if (menuSelect.Evaluate(input))
            {
                if (Accepted != null)
                    Accepted(this, EventArgs.Empty);

                ExitScreen();
            }
            else if (menuCancel.Evaluate(input))
            {
                if (Cancelled != null)
                    Cancelled(this, EventArgs.Empty);

                ExitScreen();
            }

            // Info-only boxes treat a left click or a newly pressed key as acceptance, so the key
            // that opened the box, still held, does not close it at once.
            else if (isInfoOnly)
            {

                if (input.IsLeftClick() || input.CurrentKeyboardState.GetPressedKeys().Any(key => input.LastKeyboardState.IsKeyUp(key)))
                {
                    if (Accepted != null)
                        Accepted(this, EventArgs.Empty);

                    ExitScreen();
                }
            }
        }


        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // The song starts from Draw, so it begins on the first frame the box is actually
            // shown.
            if (!SoundPlayed && playEff != null)
            {
                MediaPlayer.Play(playEff);
                SoundPlayed = true;
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;


            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Example: an 800x600 viewport and 200x60 text give a text position of (300, 270).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // The background includes a border somewhat larger than the text itself.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                          (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            // Scaling white by TransitionAlpha fades the backdrop and the text together during
            // transitions.
            Color color = Color.White * TransitionAlpha;

            // Draw the message box text.
            spriteBatch.Begin();
            // Traced with the example above, the backdrop rectangle is (268, 254, 264, 92): 32 px
            // of margin on each side and 16 px above and below.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            spriteBatch.DrawString(font, message, textPosition, color);
            spriteBatch.End();
        }


        #endregion
    }

}
