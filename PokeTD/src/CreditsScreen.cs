using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    internal class CreditsScreen : GameScreen
    {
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

        Microsoft.Xna.Framework.Content.ContentManager content;
        Microsoft.Xna.Framework.Graphics.Texture2D backgroundTexture, backgroundLayer;
        Microsoft.Xna.Framework.Graphics.SpriteFont font;
        
        InputAction inputExit;

        public CreditsScreen()
        {
            inputExit = new InputAction(
                new[] { Buttons.B, Buttons.Back },
                new[] { Keys.Escape }, true);
        }

        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {
                Microsoft.Xna.Framework.Content.ContentManager content = ScreenManager.Game.Content;
                this.font = content.Load<Microsoft.Xna.Framework.Graphics.SpriteFont>("SegoeUIMono");
                backgroundTexture = content.Load<Microsoft.Xna.Framework.Graphics.Texture2D>("Menu\\background");
                backgroundLayer = new Microsoft.Xna.Framework.Graphics.Texture2D(ScreenManager.Game.GraphicsDevice, 1, 1);
                backgroundLayer.SetData<Color>(new[] { new Color(0, 0, 20, 200) });
            }
        }

        public override void Unload()
        {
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
            Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            Microsoft.Xna.Framework.Graphics.SpriteFont font = this.ScreenManager.Font;
            Microsoft.Xna.Framework.Graphics.Viewport viewport = this.ScreenManager.GraphicsDevice.Viewport;
            Rectangle bounds = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin();
            spriteBatch.Draw(backgroundTexture, bounds, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));
            spriteBatch.Draw(backgroundLayer, new Rectangle(40, 40, viewport.Width - 80, viewport.Height - 80), Color.White);

            spriteBatch.DrawString(font, text, new Microsoft.Xna.Framework.Vector2(50f, 50f), Color.White);
            spriteBatch.DrawString(font, text2, new Microsoft.Xna.Framework.Vector2(450f, 50f), Color.White);

            spriteBatch.End();
        }
    }
}
