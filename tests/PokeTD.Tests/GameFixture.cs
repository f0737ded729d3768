/*
 * One game per test process, run headless frame by frame, with the highscore server stand-in of
 * stubs/ listening on a free local port that the settings point at.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PokeTD;
using Xunit;

namespace PokeTD.Tests
{
    /// <summary>
    /// The Game collection shares this fixture, so one Game1 and one server thread serve every test
    /// in it.
    /// </summary>
    public class GameFixture : IDisposable
    {
        internal Game1 Game;

        public GameFixture()
        {
            // The game reads Content, Maps and HighscoreAPI.dll from its working directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            // Binding to port 0 lets the system pick a free port. The listener is stopped at once
            // so the server started below can bind that number.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // Points the login, highscore and avatar addresses at the server on that port.
            Environment.SetEnvironmentVariable("PRIRETO_HIGHSCORE_URL", $"http://127.0.0.1:{port}/highscores");
            Environment.SetEnvironmentVariable("PRIRETO_LOGIN_URL", $"http://127.0.0.1:{port}/anmeldung.php");
            Environment.SetEnvironmentVariable("PRIRETO_AVATAR_URL", $"http://127.0.0.1:{port}/avatare/");
            // Runs the server's entry point on a thread, with the port as its only argument,
            // because its accept loop never returns. As a background thread it doesn't keep the
            // test process alive.
            new Thread(() => Assembly.Load("PriretoStub").EntryPoint.Invoke(null, new object[] { new[] { port.ToString() } })) { IsBackground = true }.Start();
            // Waits until the port accepts a connection, trying up to 100 times with 50 ms between
            // tries, about 5 s in all. After that the game starts either way.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(50); }
            }

            Game = new Game1();
            // One frame lets the game set up its first screens. Those screens and the music state
            // are kept so tests can compare against the start.
            Game.RunOneFrame();
            StartScreens = Screens.GetScreens();
            StartMusic = MediaPlayer.State;
        }

        internal GameScreen[] StartScreens;
        internal MediaState StartMusic;

        /// <summary>
        /// Looked up on each use. Single throws unless the game holds exactly one ScreenManager.
        /// </summary>
        internal ScreenManager Screens => Game.Components.OfType<ScreenManager>().Single();

        internal void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Replaces every screen by the given ones.
        /// </summary>
        internal void Show(params GameScreen[] screens)
        {
            // Removes every current screen, adds the given ones, and then runs two frames so the
            // new screens are updated and drawn before the test goes on.
            foreach (GameScreen screen in Screens.GetScreens())
                Screens.RemoveScreen(screen);
            foreach (GameScreen screen in screens)
                Screens.AddScreen(screen);
            Frames(2);
        }

        internal static Map LoadMap(string name, List<Texture2D> tiles = null) =>
            new Map(Vector2.Zero, tiles ?? new List<Texture2D>(), Path.Combine("Maps", name + ".map"));

        /// <summary>
        /// A round on a shipped map, as the map list starts it.
        /// </summary>
        internal GameplayScreen StartGame(string mapName)
        {
            // Four blank 32x32 textures serve as the map's tile images.
            var tiles = Enumerable.Range(0, 4).Select(i => new Texture2D(Game.GraphicsDevice, 32, 32)).ToList();
            var screen = new GameplayScreen(LoadMap(mapName, tiles));
            Show(screen);
            return screen;
        }

        /// <summary>
        /// Returns the last screen of type T in the manager's list, and throws if none is open.
        /// </summary>
        internal T Top<T>() where T : GameScreen => Screens.GetScreens().OfType<T>().Last();

        /// <summary>
        /// Hands one new key press to a screen, as the ScreenManager does.
        /// </summary>
        internal static void Press(GameScreen screen, params Keys[] keys)
        {
            screen.HandleInput(new GameTime(), new InputState { CurrentKeyboardState = new KeyboardState(keys) });
        }

        internal static void Click(GameScreen screen, int x, int y, params Keys[] keys)
        {
            // The left button is pressed at (x, y) with the wheel at 0 and the given keys held, as
            // the tests do with LeftControl to keep a tower chosen.
            screen.HandleInput(new GameTime(), new InputState
            {
                CurrentKeyboardState = new KeyboardState(keys),
                CurrentMouseState = new MouseState(x, y, 0, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released)
            });
        }

        /// <summary>
        /// Types into the screens that listen to the window's text input.
        /// </summary>
        internal static void Type(string text)
        {
            foreach (char c in text)
                RaiseInputEvent("CharEntered", new CharacterEventArgs(c));
        }

        internal static void KeyDown(Keys key) => RaiseInputEvent("KeyDown", new KeyEventArgs(key));

        /// <summary>
        /// Reads InputEvent's private static event field by name and invokes its delegate with a
        /// null sender. When no handler is attached the field is null and nothing is raised.
        /// </summary>
        static void RaiseInputEvent(string name, EventArgs e) =>
            ((Delegate)typeof(InputEvent).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.DynamicInvoke(null, e);

        internal static T Field<T>(object owner, string name)
        {
            // Walks up the base types, because DeclaredOnly finds a private field only on the type
            // that declares it. The most derived match wins.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            // No type in the chain has the field, so the test fails with the field's name.
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Only the game is disposed; the server's background thread ends with the process.
        /// </summary>
        public void Dispose() => Game.Dispose();
    }

    /// <summary>
    /// Tests marked Collection("Game") share this fixture and run one after another, not in
    /// parallel.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
