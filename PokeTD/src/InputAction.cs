/*
 * One action of the user, such as "menu up": a set of buttons and keys, any of which triggers it,
 * either while held or only in the frame in which it is pressed.
 */
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    class InputAction
    {
        readonly Buttons[] buttons;
        readonly Keys[] keys;
        readonly bool newPressOnly;

        /// <summary>
        /// Either array may be null.
        /// </summary>
        public InputAction(Buttons[] buttons, Keys[] keys, bool newPressOnly)
        {
            this.buttons = buttons ?? new Buttons[0];
            this.keys = keys ?? new Keys[0];
            this.newPressOnly = newPressOnly;
        }

        public bool Evaluate(InputState state)
        {
            foreach (Buttons button in buttons)
            {
                if (state.CurrentGamePadState.IsButtonDown(button) &&
                    (!newPressOnly || state.LastGamePadState.IsButtonUp(button)))
                    return true;
            }

            foreach (Keys key in keys)
            {
                if (state.CurrentKeyboardState.IsKeyDown(key) &&
                    (!newPressOnly || state.LastKeyboardState.IsKeyUp(key)))
                    return true;
            }

            return false;
        }
    }
}
