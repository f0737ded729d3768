/*
 * Hosts the game: it sets a 940×704 back buffer, registers a ScreenManager component that starts
 * with a background screen under the main menu, and hooks input to the window. LoadContent
 * publishes the content manager through Globals.Content, which tower effects later use to load
 * their textures, so it must run before any effect is created. Each frame Draw clears to black and
 * runs the component draws between Begin and End on its own SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        ScreenManager screenManager;

        public Game1()
        {
            IsMouseVisible = true;

            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this);

            Components.Add(screenManager);

            // Input is tied to the game window before any screen is shown.
            InputEvent.Initialize(Window);

            screenManager.AddScreen(new BackgroundScreen());
            screenManager.AddScreen(new MainMenuScreen());

            // These sizes are set in the constructor, before the graphics device is created, so
            // they take effect when the window opens; 940 pixels leave room for the 300-pixel
            // dashboard next to the map.
            this.graphics.PreferredBackBufferHeight = 704;
            this.graphics.PreferredBackBufferWidth = 940;

        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            // This must be set before any screen or effect calls Globals.Content.Load.
            Globals.Content = Content;

            Highscore.ReadUserId();

            IsFixedTimeStep = true;
        }

        protected override void UnloadContent()
        {
        }

        protected override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            base.Draw(gameTime);

            spriteBatch.End();
        }
    }
}
