/*
 * Tests highscore submission, the game-over score entry flow and the highscore list, all on the
 * shared game fixture of the "Game" collection. Entries are either submitted directly through
 * HighscoreAccess or a PriretoHighscoreReader, or produced by losing a game and pressing keys on
 * whatever screen is on top. Results are read back from the server list and from private screen
 * fields through Field. Highscore.user_id is static and shared by every test in the collection, so
 * tests that change it set it back to 1, the value the guest test starts from.
 */
using System.Linq;
using HighscoreReader;
using Microsoft.Xna.Framework.Input;
using PokeTDHighscoreAPI;
using Xunit;
using static PokeTD.Tests.GameFixture;

namespace PokeTD.Tests
{
    [Collection("Game")]
    public class HighscoreTests
    {
        readonly GameFixture f;
        public HighscoreTests(GameFixture f) { this.f = f; }

        /// <summary>
        /// Builds an entry whose data field is "map:" plus the map name, the form the list screen
        /// and the assertions match on; for example map "Bergpass" gives "map:Bergpass".
        /// </summary>
        static HighscoreReader.HighscoreEntry Score(int member, string guest, int score, string map) =>
            new HighscoreReader.HighscoreEntry { highscore_member = member, highscore_guestname = guest, highscore_score = score, highscore_data = "map:" + map };

        [Fact]
        public void ASubmittedScoreComesBackAndAWrongChecksumIsRefused()
        {
            Assert.True(new HighscoreAccess().Submit(Score(1, "Rocko", 4711, "Wiesental")));
            // A reader built with a different secret string must be refused, and the
            // DoesNotContain check below confirms nothing of it was stored.
            Assert.False(new PriretoHighscoreReader("another secret", 3).Submit(Score(1, "Falsch", 4712, "Wiesental")));

            var data = new HighscoreAccess().Get();
            Assert.True(data.status);
            Assert.Contains(data.list.Values, e => e.highscore_guestname == "Rocko" && e.highscore_score == 4711 && e.highscore_data == "map:Wiesental");
            Assert.DoesNotContain(data.list.Values, e => e.highscore_guestname == "Falsch");

            // A reader for game 4 accepts its own scores, and a map name with spaces, '&' and '#'
            // must come back unchanged.
            var otherGame = new PriretoHighscoreReader("GAME_SECRET_PLACEHOLDER", 4);
            Assert.True(otherGame.Submit(Score(1, "Rocko", 4713, "Berg & Tal #2")));
            Assert.Contains(otherGame.Get().list.Values, e => e.highscore_data == "map:Berg & Tal #2");
        }

        /// <summary>
        /// Zeroing the lives ends the game, and callers then expect a MessageBoxScreen on top that
        /// offers score entry.
        /// </summary>
        GameplayScreen LoseAGame()
        {
            var screen = f.StartGame("Wiesental");
            Field<Player>(screen, "player").Lives = 0;
            return screen;
        }

        [Fact]
        public void AGuestTypesANameAndTheScoreIsEntered()
        {
            Highscore.user_id = 1;
            LoseAGame();
            Press(f.Top<MessageBoxScreen>(), Keys.Enter);

            // Backspace removes the last typed character, so the stored guest name is the typed
            // text without its trailing "x".
            Type("Gary Eich!x");
            KeyDown(Keys.Back);
            Press(f.Top<InputBoxScreen>(), Keys.Enter);

            var result = f.Top<MessageBoxScreen>();
            Assert.Equal("Highscore erfolgreich eingetragen!", Field<string>(result, "message"));
            Assert.Contains(new HighscoreAccess().Get().list.Values, e => e.highscore_guestname == "Gary Eich!" && e.highscore_data == "map:Wiesental");

            // The Enter that closed the name box, still held, leaves the result on the screen.
            var held = new KeyboardState(Keys.Enter);
            result.HandleInput(new Microsoft.Xna.Framework.GameTime(), new InputState { CurrentKeyboardState = held, LastKeyboardState = held });
            Assert.False(result.IsExiting);

            // Counts Accepted events so that one Enter press is shown to raise exactly one.
            int accepted = 0;
            result.Accepted += (s, e) => accepted++;
            Press(result, Keys.Enter);
            Assert.Equal(1, accepted);
            // The 90 frames let the screen transition finish, after which only the background and
            // main menu remain.
            f.Frames(90);
            Assert.Collection(f.Screens.GetScreens(), s => Assert.IsType<BackgroundScreen>(s), s => Assert.IsType<MainMenuScreen>(s));
        }

        [Fact]
        public void ALoggedInPlayersScoreIsEnteredUnderTheAccountWithoutAName()
        {
            // A logged-in id skips the name box and stores the score under the account's username;
            // the finally block restores 1 even when an assertion fails.
            Highscore.user_id = 3;
            try
            {
                LoseAGame();
                Press(f.Top<MessageBoxScreen>(), Keys.Enter);
                Assert.Empty(f.Screens.GetScreens().OfType<InputBoxScreen>());
                Assert.Equal("Highscore erfolgreich eingetragen!", Field<string>(f.Top<MessageBoxScreen>(), "message"));
                Assert.Contains(new HighscoreAccess().Get().list.Values, e => e.user_id == 3 && e.username == "Misty");
            }
            finally
            {
                Highscore.user_id = 1;
            }
        }

        [Fact]
        public void EscOnTheScoreBoxGoesBackToTheMainMenu()
        {
            LoseAGame();
            Press(f.Top<MessageBoxScreen>(), Keys.Escape);
            f.Frames(90);
            Assert.Collection(f.Screens.GetScreens(), s => Assert.IsType<BackgroundScreen>(s), s => Assert.IsType<MainMenuScreen>(s));
        }

        [Fact]
        public void TheHighscoreListShowsOneMapAtATimeBestFirst()
        {
            var access = new HighscoreAccess();
            // Three Bergpass scores are submitted out of order, and the second uses member 2 with
            // an empty guest name so the account name must be shown.
            Assert.True(access.Submit(Score(1, "Gast1", 120, "Bergpass")));
            Assert.True(access.Submit(Score(2, "", 340, "Bergpass")));
            Assert.True(access.Submit(Score(1, "Gast2", 200, "Bergpass")));
            Assert.True(access.Submit(Score(1, "Gast3", 50, "Wiesental")));
            Assert.True(access.Submit(Score(1, "Gast4", 999, "TestmapSmall")));

            var screen = new HighscoreScreen();
            f.Show(screen);
            // TestmapSmall is missing from the map list, so its entry never appears even though it
            // was submitted.
            Assert.Equal(new[] { "Bergpass", "Wiesental" }, Field<string[]>(screen, "Maps"));
            var shown = Field<HighscoreEntry[]>(screen, "Data");
            Assert.Equal(new[] { 340, 200, 120 }, shown.Select(e => e.highscore_score));
            Assert.Equal("Ash", shown[0].username);
            Assert.True(Field<System.Collections.Generic.Dictionary<int, Microsoft.Xna.Framework.Graphics.Texture2D>>(screen, "AvatarCache").ContainsKey(2));

            // Wiesental may also hold entries stored by other tests, so only the map and the
            // descending order are checked, not exact scores.
            KeyDown(Keys.Right);
            shown = Field<HighscoreEntry[]>(screen, "Data");
            Assert.All(shown, e => Assert.Equal("map:Wiesental", e.highscore_data));
            Assert.Equal(shown.Select(e => e.highscore_score).OrderByDescending(s => s), shown.Select(e => e.highscore_score));

            Press(screen, Keys.Escape);
            Assert.True(screen.IsExiting);
            f.Frames(40);
            Assert.DoesNotContain(screen, f.Screens.GetScreens());
            // The removed screen no longer gets input, so Left must leave the chosen map
            // unchanged.
            KeyDown(Keys.Left);
            Assert.Equal("Wiesental", Field<string>(screen, "chosenMap"));
        }
    }
}
