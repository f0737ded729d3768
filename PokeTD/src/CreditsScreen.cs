/*
 * Shows a fixed credits page over the menu background. Activate loads a font and a background
 * texture and builds a one-pixel translucent overlay texture, but only when the screen is not a
 * preserved instance. Draw stretches the background over the viewport, lays the overlay over it as
 * a panel and prints two text columns on the panel. HandleInput closes the screen on gamepad B or
 * Back, or on the Escape key.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    internal class CreditsScreen : GameScreen
    {
        /// <summary>
        /// The two strings are drawn side by side from the same top edge. text2 begins with two
        /// newlines so that each name lines up with the label on the same row of text, below the
        /// title line and the blank line.
        /// </summary>
        const string text =
                "Credits\n\n" +
                "Programmierung:\n" +
                "Hintergrundbild:\n" +
                "Diverse Sprites:\n" +
                "Highscore-API (Server):\n" +
                "Hintergrundmusik:\n",
                text2 = "\n\n" +
                "Coder One, Coder Two, Coder Three\n" +
                "Painter One\n" +
                "Sprite Artist\n" +
                "Server Helper\n" +
                "Music Composer\n";

        ContentManager content;
        Texture2D backgroundTexture, backgroundLayer;
        SpriteFont font;
        
        InputAction inputExit;

        public CreditsScreen()
        {
            // Either gamepad button B or Back, or the keyboard Escape key, triggers leaving the
            // screen.
            inputExit = new InputAction(
                new[] { Buttons.B, Buttons.Back },
                new[] { Keys.Escape }, true);
        }

        public override void Activate(bool instancePreserved)
        {
            // Loading goes through the game's shared content manager, so these assets are not
            // unloaded when this screen goes away.
            if (!instancePreserved)
            {
                ContentManager content = ScreenManager.Game.Content;
                this.font = content.Load<SpriteFont>("SegoeUIMono");
                backgroundTexture = content.Load<Texture2D>("Menu\\background");
                backgroundLayer = new Texture2D(ScreenManager.Game.GraphicsDevice, 1, 1);
                // A single dark-blue pixel with alpha 200. Draw stretches it over a rectangle to
                // make a see-through panel.
                backgroundLayer.SetData<Color>(new[] { new Color(0, 0, 20, 200) });
            }
        }

        public override void Unload()
        {
            // Only the overlay is disposed, because this screen created it; the loaded textures
            // stay with the game's content manager.
            backgroundLayer.Dispose();
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            if (inputExit.Evaluate(input))
            {
                ExitScreen();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.Font;
            Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Rectangle bounds = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();
            // Using TransitionAlpha for all three colour channels darkens the background while the
            // screen fades in or out.
            spriteBatch.Draw(backgroundTexture, bounds, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            // The panel is inset 40 pixels on every side. For example, a 1280x720 viewport gives a
            // 1200x640 panel at (40,40).
            spriteBatch.Draw(backgroundLayer, new Rectangle(40, 40, viewport.Width - 80, viewport.Height - 80), Color.White);

            // The labels start 10 pixels inside the panel; the names column starts at x=450.
            spriteBatch.DrawString(font, text, new Vector2(50f, 50f), Color.White);
            spriteBatch.DrawString(font, text2, new Vector2(450f, 50f), Color.White);

            spriteBatch.End();
        }
    }
}
