/*
 * Carries the keyboard key that raised an event, fixed at construction and exposed read-only.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    public class KeyEventArgs : EventArgs
    {
        private Keys keyCode;

        public KeyEventArgs(Keys keyCode)
        {
            this.keyCode = keyCode;
        }

        public Keys KeyCode
        {
            get { return keyCode; }
        }
    }
}
