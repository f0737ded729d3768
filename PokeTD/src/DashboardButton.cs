/*
 * Implements a mouse button that must be polled once per frame. Update reads the mouse, chooses
 * normal, hover or pressed from the cursor position and the left button, and raises
 * DashboardButtonClicked on a release over the button. Draw then shows the texture for that state,
 * or the inactive texture, and writes the caption on top. Font, textures and text colour are set
 * through properties after construction. If no font has been set, the next Update switches the
 * button to inactive. Click raises the same event directly.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace PokeTD
{
    class DashboardButton
    {
        /// <summary>
        /// Being inactive is not one of these states; it is tracked separately in _isActive, and
        /// Draw checks it first.
        /// </summary>
        public enum DashboardButtonState { normal, pressed, hover };
        string _Caption;
        bool _isActive;
        Rectangle _position;
        SpriteFont _font;
        Texture2D _hoverTexture, _normalTexture, _inactiveTexture, _pressedTexture;
        Color _textColor;

        /// <summary>
        /// Starts as normal, the first enum value, until an Update runs while the button is active.
        /// </summary>
        DashboardButtonState _state;

        /// <summary>
        /// creates a new DashboardButton
        /// </summary>
        /// <param name="capt">buttons caption</param>
        /// <param name="act">wether the button is active or not</param>
        /// <param name="pos">position and size of the button</param>
        public DashboardButton(string capt, bool act, Rectangle pos)
        {
            _Caption = capt;
            _isActive = act;
            _position = pos;
        }

        /// <summary>
        /// Raised both by Update, when a mouse click completes, and by Click.
        /// </summary>
        public event DashboardButtonEventHandler DashboardButtonClicked;

        /// <summary>
        /// Set when the button is created and refreshed only while the button is active. It holds
        /// the mouse state from the previous active Update, which is used to detect a release.
        /// </summary>
        MouseState lastState = Mouse.GetState();

        /// <summary>
        /// Lets other code raise the click event without any mouse input.
        /// </summary>
        public void Click()
        {
            DashboardButtonClicked(this, new DashboardButtonEventArgs());
        }

        public string Caption
        {
            get { return _Caption; }
            set
            {
                _Caption = value;
            }
        }

        public bool isActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
            }
        }

        public Rectangle Position
        {
            get { return _position; }
            set
            {
                _position = value;
            }
        }

        public SpriteFont Font
        {
            get { return _font; }
            set
            {
                _font = value;
            }
        }

        public Texture2D normalTexture
        {
            get { return _normalTexture; }
            set
            {
                _normalTexture = value;
            }
        }

        public Texture2D hoverTexture
        {
            get { return _hoverTexture; }
            set
            {
                _hoverTexture = value;
            }
        }

        public Texture2D inactiveTexture
        {
            get { return _inactiveTexture; }
            set
            {
                _inactiveTexture = value;
            }
        }

        public Texture2D pressedTexture
        {
            get { return _pressedTexture; }
            set
            {
                _pressedTexture = value;
            }
        }

        public Color textColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
            }
        }

        public void Update()
        {
            //if the font isn't loaded, then there can't be anything to draw on the button therefore making it inactive
            if (_font == null)
            {
                // Nothing in Update sets the button active again; only the isActive property can.
                _isActive = false;
            }

            //if the button is active, then it should react to mouse interaction
            if (isActive)
            {

                MouseState mouseState = Mouse.GetState();
                //if the point (mouseState.PositionX/Y) is contained by the rectangle(_position), then the mouse is hovering over the button
                if (_position.Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    // Hover or normal is chosen first. The check just below then overrides it with
                    // pressed while the left button is held over the button.
                    _state = DashboardButtonState.hover;
                }
                else
                {
                    _state = DashboardButtonState.normal;
                }

                if (mouseState.LeftButton == ButtonState.Pressed && _position.Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    _state = DashboardButtonState.pressed;
                }

                // A click fires when the left button was down at the previous Update and is up
                // now, with the cursor over the button. The earlier press does not have to be over
                // the button. For example, press outside, drag over the button and release: the
                // click still fires.
                if (lastState.LeftButton == ButtonState.Pressed && mouseState.LeftButton == ButtonState.Released && _position.Contains(new Point(mouseState.X, mouseState.Y)))
                {
                    DashboardButtonClicked(this, new DashboardButtonEventArgs());
                }


                // The mouse is read again instead of reusing mouseState. The result becomes the
                // previous state for the next Update.
                lastState = Mouse.GetState();
            }
        }

        public void Draw(SpriteBatch spritebatch)
        {

            // Uses the state from the most recent Update. If Update has never run while active,
            // the state is normal.
            if (_isActive)
            {
                if (_state == DashboardButtonState.normal)
                {
                    spritebatch.Draw(_normalTexture, _position, Color.White);
                }

                if (_state == DashboardButtonState.pressed)
                {
                    spritebatch.Draw(_pressedTexture, _position, Color.White);
                }

                if (_state == DashboardButtonState.hover)
                {
                    spritebatch.Draw(_hoverTexture, _position, Color.White);
                }
            }
            else
            {
                // Inactive buttons always show the inactive texture, whatever _state holds.
                spritebatch.Draw(_inactiveTexture, _position, Color.White);
            }
            // The caption is drawn whenever a font is set, even on an inactive button. It sits 5
            // pixels right of the button's left edge, at its top edge.
            if (_font != null)
                spritebatch.DrawString(_font, _Caption, new Vector2(_position.X + 5, _position.Y), _textColor);
        }
    }
}
