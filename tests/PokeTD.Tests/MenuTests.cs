/*
 * Drives the menus through key presses on the shared fixture: start-up screens and music, map
 * selection, leaving submenus, quitting, and logging in. MainMenu pushes a fresh background and
 * main menu, and most tests navigate from its first entry. Login changes the static
 * Highscore.user_id and a stored id, so tests reset both afterwards.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using PokeTDHighscoreAPI;
using Xunit;
using static PokeTD.Tests.GameFixture;

namespace PokeTD.Tests
{
    [Collection("Game")]
    public class MenuTests
    {
        readonly GameFixture f;
        public MenuTests(GameFixture f) { this.f = f; }

        MainMenuScreen MainMenu()
        {
            f.Show(new BackgroundScreen(), new MainMenuScreen());
            return f.Top<MainMenuScreen>();
        }

        [Fact]
        public void GameOpensOnTheMainMenuWithMusic()
        {
            Assert.IsType<BackgroundScreen>(f.StartScreens[0]);
            Assert.IsType<MainMenuScreen>(f.StartScreens[1]);
            Assert.Equal(MediaState.Playing, f.StartMusic);
        }

        [Fact]
        public void SpielenListsTheMapsAndEnterStartsTheSelectedOne()
        {
            var menu = MainMenu();
            Press(menu, Keys.Enter);
            var maps = f.Top<MapSelectionScreen>();
            // Names are compared sorted because the entry order follows the map files found on
            // disk.
            var names = Field<System.Collections.Generic.IList<MenuEntry>>(maps, "menuEntries").Select(e => e.Text).ToArray();
            Assert.Equal(new[] { "Bergpass", "Wiesental" }, names.OrderBy(n => n));

            // One Down selects the second entry, so the started map must be names[1], and after 90
            // frames the gameplay screen is the only screen left.
            Press(maps, Keys.Down);
            Press(maps, Keys.Enter);
            f.Frames(90);

            var game = f.Screens.GetScreens().OfType<GameplayScreen>().Single();
            Assert.Equal(names[1], Field<Map>(game, "map").Name);
            Assert.Single(f.Screens.GetScreens());
        }

        [Fact]
        public void EscLeavesTheMapListAndTheCredits()
        {
            var menu = MainMenu();
            Press(menu, Keys.Enter);
            Press(f.Top<MapSelectionScreen>(), Keys.Escape);
            f.Frames(40);
            Assert.Empty(f.Screens.GetScreens().OfType<MapSelectionScreen>());

            // From the first entry, three Downs reach the credits entry.
            Press(menu, Keys.Down);
            Press(menu, Keys.Down);
            Press(menu, Keys.Down);
            Press(menu, Keys.Enter);
            Press(f.Top<CreditsScreen>(), Keys.Escape);
            f.Frames(2);
            Assert.Empty(f.Screens.GetScreens().OfType<CreditsScreen>());
            Assert.IsType<MainMenuScreen>(f.Screens.GetScreens().Last());
        }

        [Fact]
        public void BeendenEndsTheGame()
        {
            var menu = MainMenu();
            bool exiting = false;
            f.Game.Exiting += (s, e) => exiting = true;
            // Up from the first entry wraps to the last one, which ends the game.
            Press(menu, Keys.Up);
            Press(menu, Keys.Enter);
            f.Frames(1);
            Assert.True(exiting);
        }

        /// <summary>
        /// Enters mail and password in two input boxes, waiting 20 frames for the second box to
        /// open, presses keep on the message box that follows, and returns the message of the
        /// message box then on top.
        /// </summary>
        string LogIn(string mail, string password, Keys keep)
        {
            var menu = MainMenu();
            Press(menu, Keys.Down);
            Press(menu, Keys.Down);
            Press(menu, Keys.Enter);
            Type(mail);
            Press(f.Top<InputBoxScreen>(), Keys.Enter);
            f.Frames(20);
            Type(password);
            Press(f.Top<InputBoxScreen>(), Keys.Enter);
            Press(f.Top<MessageBoxScreen>(), keep);
            return Field<string>(f.Top<MessageBoxScreen>(), "message");
        }

        [Fact]
        public void LoginWithTheRightPasswordStaysLoggedInForTheNextStart()
        {
            try
            {
                Assert.Equal("Anmeldung erfolgreich!", LogIn("ash@example.org", "pikachu", Keys.Enter));
                Assert.Equal(2, Highscore.user_id);
                Assert.False(Highscore.IsGuest());

                // Resetting the id and reading it back must restore 2, proving the login was
                // stored.
                Highscore.user_id = 1;
                Highscore.ReadUserId();
                Assert.Equal(2, Highscore.user_id);
            }
            finally
            {
                LoginType.SaveUserID(1);
                Highscore.user_id = 1;
            }
        }

        [Fact]
        public void LoginWithAWrongPasswordFails()
        {
            Assert.Equal("Anmeldung fehlgeschlagen!", LogIn("ash@example.org", "falsch", Keys.Escape));
            Assert.True(Highscore.IsGuest());
            Highscore.user_id = 1;
        }
    }
}
