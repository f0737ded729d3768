/*
 * Moves a textured projectile a fixed step along its direction on every update and exposes the
 * point at the middle of its texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    class Bullet
    {
        Texture2D _texture;
        Vector2 _direction, _position;

        bool _isOutOfRange;

        public Vector2 Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Vector2 Center
        {
            // Integer division applies here: a texture 33 pixels wide gives an offset of 16.
            get { return _position + new Vector2(_texture.Width / 2, _texture.Height / 2); }
        }

        public bool isOutOfRange
        {
            get { return _isOutOfRange; }
            set { _isOutOfRange = value; }
        }

        public Bullet(Texture2D texture, Vector2 direction)
        {
            _texture = texture;
            _direction = direction;
            _isOutOfRange = false;
        }

        public void Update(GameTime gameTime)
        {
            // Each call steps four times Direction regardless of elapsed time, so a unit Direction
            // moves four pixels per update.
            Position += Direction * 4;
        }
    }
}
