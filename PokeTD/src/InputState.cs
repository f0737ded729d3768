/*
 * The keyboard, gamepad and mouse state of this frame and of the one before, read once a frame by
 * the ScreenManager, so that a new press can be told from a held key.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    class InputState
    {
        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;
        public GamePadState CurrentGamePadState;
        public GamePadState LastGamePadState;
        public MouseState CurrentMouseState;
        public MouseState LastMouseState;

        public bool GamePadWasConnected;

        public void Update()
        {
            LastKeyboardState = CurrentKeyboardState;
            LastGamePadState = CurrentGamePadState;
            LastMouseState = CurrentMouseState;

            CurrentKeyboardState = Keyboard.GetState();
            CurrentGamePadState = GamePad.GetState(PlayerIndex.One);
            CurrentMouseState = Mouse.GetState();

            if (CurrentGamePadState.IsConnected)
                GamePadWasConnected = true;
        }

        /// <summary>
        /// True in the frame in which the left mouse button goes down.
        /// </summary>
        public bool IsLeftClick()
        {
            return CurrentMouseState.LeftButton == ButtonState.Pressed &&
                   LastMouseState.LeftButton == ButtonState.Released;
        }
    }
}
