using Microsoft.Xna.Framework;

namespace PokeTD
{
    /// <summary>
    /// The pause menu comes up over the top of the game,
    /// giving the player options to resume or quit.
    /// </summary>
    internal class PauseMenuScreen : MenuScreen
    {
        #region Konstruktor

        public PauseMenuScreen()
            : base("Pause")
        {
            // Create our menu entries.
            MenuEntry ContinueGameMenuEntry = new MenuEntry("Spiel fortsetzen");
            MenuEntry quitGameMenuEntry = new MenuEntry("Beenden");

            // Hook up menu event handlers.
            ContinueGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(ContinueGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        #endregion Konstruktor

        #region Methoden

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        private void QuitGameMenuEntrySelected(object sender, System.EventArgs e)
        {
            const string message = "Sicher, dass du das Spiel beenden willst?";

            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(message);

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox);
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        private void ConfirmQuitMessageBoxAccepted(object sender, System.EventArgs e)
        {
            // Das aktuelle Spiel wird destruiert.

            LoadingScreen.Load(ScreenManager, false,
                               null,
                               new BackgroundScreen(),
                               new MainMenuScreen());
        }

        #endregion Methoden
    }
}
