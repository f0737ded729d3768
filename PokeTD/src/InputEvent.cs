/*
 * Passes the window's typed characters and key presses on to the screens that type text or react
 * to single key presses (InputBoxScreen, HighscoreScreen).
 */
using Microsoft.Xna.Framework;

namespace PokeTD
{
    static class InputEvent
    {
        public static event CharEnteredHandler CharEntered;
        public static event KeyEventHandler KeyDown;

        public static void Initialize(GameWindow window)
        {
            window.TextInput += (sender, e) =>
            {
                if (CharEntered != null)
                    CharEntered(null, new CharacterEventArgs(e.Character));
            };
            window.KeyDown += (sender, e) =>
            {
                if (KeyDown != null)
                    KeyDown(null, new KeyEventArgs(e.Key));
            };
        }
    }
}
