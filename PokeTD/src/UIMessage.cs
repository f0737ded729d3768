/*
 * A text message that stays fully opaque for its display time and then fades to transparent over
 * its fade time. Both times count down in milliseconds of game time.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PokeTD
{
    class UIMessage
    {
        private string _text;
        private Color _color;
        private double _displaytime;
        private double _fadetime;
        private double _ofadetime;
        private SpriteFont _fnt;

        public string Text
        {
            get { return _text;}
        }

        public Color Color
        {
            get { return _color; }
        }

        public double DisplayTime
        {
            get { return _displaytime; }
        }

        public double FadeTime
        {
            get { return _fadetime; }
        }

        public UIMessage(string text,Color color,double displaytime,double fadetime,SpriteFont fnt)
        {
            _text = text;
            _color = color;
            _displaytime = displaytime;
            _fadetime = fadetime;
            _ofadetime = fadetime;
            _fnt = fnt;
        }

        public void Draw(SpriteBatch sb,Vector2 RootVec)
        {
            sb.DrawString(_fnt, _text, RootVec, _color);
        }

        /// <summary>
        /// The frame that takes the display time to zero or below does not fade yet. Only alpha
        /// changes. With a fade time of 1000, alpha after 250 ms is 750 / 1000 · 255 = 191. With a
        /// fade time of 0, alpha drops straight to 0.
        /// </summary>
        public void Update(GameTime gt)
        {
            if(_displaytime <= 0)
            {
                _fadetime = System.Math.Max(_fadetime - gt.ElapsedGameTime.Milliseconds, 0);
                int FadePercent = _ofadetime > 0 ? (int)(_fadetime / _ofadetime * 255) : 0;
                _color.A = (byte)FadePercent;
            }
            else
            {
                _displaytime -= gt.ElapsedGameTime.Milliseconds;
            }


        }
    }
}
