/*
 * Queues short on-screen text messages, each created with the system's current display time, fade
 * time and font. Update advances every message and drops those whose remaining display time has
 * run out. Draw stacks the live messages above a fixed anchor point, with the newest lowest.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    class MessageSystem
    {
        private List<UIMessage> messages = new List<UIMessage>();
        double _displayTime;
        double _fadeTime;

        SpriteFont _font;
        public double DisplayTime
        {
            get
            {
                return _displayTime;
            }
            set
            {
                _displayTime = value;
            }
        }
        public double FadeTime
        {
            get
            {
                return _fadeTime;
            }
            set
            {
                _fadeTime = value;
            }
        }
        public SpriteFont Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
            }
        }
        public double TotalDisplayTime
        {
            get
            {
                return _fadeTime + _displayTime;
            }
        }

        public MessageSystem(double displayTime, double fadeTime, SpriteFont font)
        {
            _displayTime = displayTime;
            _fadeTime = fadeTime;
            _font = font;
        }

        public void AddMessage(String Message, Color MessageColor)
        {
            // Settings are handed over at creation, so changing DisplayTime, FadeTime or Font
            // later only affects messages added afterwards.
            messages.Add(new UIMessage(Message, MessageColor, _displayTime, _fadeTime, _font));
        }

        public void Update(GameTime gt)
        {
            // Removals are gathered first because removing from a list inside its own foreach
            // would throw.
            List<UIMessage> removeMessage = new List<UIMessage>();
            foreach (UIMessage message in messages)
            {
                message.Update(gt);
                if (message.DisplayTime <= 0)
                {
                    removeMessage.Add(message);
                }
            }
            foreach (UIMessage remove in removeMessage)
            {
                messages.Remove(remove);
            }

        }

        public void Draw(SpriteBatch sb)
        {
            Vector2 MessageLocation = new Vector2(320f, 400f);

            for (int i = messages.Count - 1; i >= 0; i--)
            {
                // Message i is drawn (Count - i) * 25 pixels above (320, 400); with three
                // messages, index 2 sits at y 375 and index 0 at y 325.
                messages[i].Draw(sb, MessageLocation - (messages.Count - i) * new Vector2(0f, 25f));
            }
        }
        public void Clear()
        {
            messages.Clear();
        }

    }
}
