/*
 * The main menu: starts a game through the map list, shows the highscores and the credits, logs
 * the player in at the highscore server and ends the game. It plays the menu music.
 */
using System;
using Microsoft.Xna.Framework.Media;

namespace PokeTD
{
    /// <summary>
    /// Builds five entries whose Selected handlers push other screens on top of this one, so the
    /// menu stays below them and comes back when they exit. The login entry starts a chain of three
    /// dialogs: each dialog's handler stores its answer in a field and opens the next, and the last
    /// dialog calls Login with both fields filled. Esc and the last entry both reach Game.Exit
    /// through the overridden OnCancel.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Filled by MailEntered and PasswordEntered and read by Login, so they keep the last
        /// answers until the next login attempt.
        /// </summary>
        string mail;
        string password;

        public MainMenuScreen()
            : base("Hauptmenü")
        {
            MenuEntry playMenuEntry = new MenuEntry("Spielen");
            MenuEntry highscoreMenuEntry = new MenuEntry("Highscores");
            MenuEntry loginMenuEntry = new MenuEntry("Bei " + Highscore.HighscoreName + " anmelden");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Beenden");

            playMenuEntry.Selected += (sender, e) => ScreenManager.AddScreen(new MapSelectionScreen());
            highscoreMenuEntry.Selected += (sender, e) => ScreenManager.AddScreen(new HighscoreScreen());
            loginMenuEntry.Selected += LoginMenuEntrySelected;
            creditsMenuEntry.Selected += (sender, e) => ScreenManager.AddScreen(new CreditsScreen());
            // The (sender, e) overload from MenuScreen calls the overridden OnCancel below, so
            // this entry ends the game rather than only leaving the screen.
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playMenuEntry);
            MenuEntries.Add(highscoreMenuEntry);
            MenuEntries.Add(loginMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        public override void Activate(bool instancePreserved)
        {
            // ScreenManager activates a screen when it is added after LoadContent, or in
            // LoadContent for screens added before; the shared flag keeps a second activation from
            // restarting the song.
            if (!Globals.mediaPlaying)
            {
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(ScreenManager.Game.Content.Load<Song>("Sfx/menu"));
                Globals.mediaPlaying = true;
            }
        }

        /// <summary>
        /// Esc and "Beenden" end the game.
        /// </summary>
        protected override void OnCancel()
        {
            ScreenManager.Game.Exit();
        }

        #region Anmeldung

        void LoginMenuEntrySelected(object sender, EventArgs e)
        {
            InputBoxScreen mailInput = new InputBoxScreen("Gib deine E-Mail-Adresse ein!");
            // Only Accepted is handled, so the chain goes on only when the box is accepted.
            mailInput.Accepted += MailEntered;
            ScreenManager.AddScreen(mailInput);
        }

        void MailEntered(object sender, InputEventArgs e)
        {
            mail = e.Text;

            InputBoxScreen passwordInput = new InputBoxScreen("Gib dein Passwort ein!");
            passwordInput.Accepted += PasswordEntered;
            ScreenManager.AddScreen(passwordInput);
        }

        void PasswordEntered(object sender, InputEventArgs e)
        {
            password = e.Text;

            MessageBoxScreen keepLoggedIn = new MessageBoxScreen("Angemeldet bleiben?");
            // Both answers log in; the choice only sets the keep argument.
            keepLoggedIn.Accepted += (s, a) => Login(true);
            keepLoggedIn.Cancelled += (s, a) => Login(false);
            ScreenManager.AddScreen(keepLoggedIn);
        }

        void Login(bool keep)
        {
            string result = Highscore.LoginUser(mail, password, keep)
                ? "Anmeldung erfolgreich!"
                : "Anmeldung fehlgeschlagen!";

            ScreenManager.AddScreen(new MessageBoxScreen(result, false));
        }

        #endregion
    }
}
