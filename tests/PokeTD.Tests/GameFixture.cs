/*
 * One game per test process, run headless frame by frame, with the highscore server stand-in of
 * stubs/ listening on a free local port that the settings point at.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PokeTD;
using Xunit;

namespace PokeTD.Tests
{
    public class GameFixture : IDisposable
    {
        internal Game1 Game;

        public GameFixture()
        {
            // The game reads Content, Maps and HighscoreAPI.dll from its working directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("PRIRETO_HIGHSCORE_URL", $"http://127.0.0.1:{port}/highscores");
            Environment.SetEnvironmentVariable("PRIRETO_LOGIN_URL", $"http://127.0.0.1:{port}/anmeldung.php");
            Environment.SetEnvironmentVariable("PRIRETO_AVATAR_URL", $"http://127.0.0.1:{port}/avatare/");
            new Thread(() => Assembly.Load("PriretoStub").EntryPoint.Invoke(null, new object[] { new[] { port.ToString() } })) { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { Thread.Sleep(50); }
            }

            Game = new Game1();
            Game.RunOneFrame();
        }

        internal ScreenManager Screens => Game.Components.OfType<ScreenManager>().Single();

        internal void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Game.RunOneFrame();
        }

        internal T Top<T>() where T : GameScreen => Screens.GetScreens().OfType<T>().Last();

        /// <summary>
        /// Hands one new key press to a screen, as the ScreenManager does.
        /// </summary>
        internal static void Press(GameScreen screen, params Keys[] keys)
        {
            screen.HandleInput(new GameTime(), new InputState { CurrentKeyboardState = new KeyboardState(keys) });
        }

        internal static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        public void Dispose() => Game.Dispose();
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
