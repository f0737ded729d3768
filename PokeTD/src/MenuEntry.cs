using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    /// <summary>
    /// Deine Standard MenuEntry.
    /// </summary>
    internal class MenuEntry
    {
        #region Felder

        private string text;

        /// <summary>
        /// Die Breite,um die sich die Schrift aufbläht, wenn sie selektiert ist.
        /// </summary>
        private float selectionFade;

        private Vector2 position;

        #endregion Felder

        #region Eigenschaften

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        #endregion Eigenschaften

        #region Ereignisbehandlung

        public event EventHandler<System.EventArgs> Selected;

        protected internal virtual void OnSelectEntry()
        {
            if (Selected != null)
                Selected(this, System.EventArgs.Empty);
        }

        #endregion Ereignisbehandlung

        #region Konstruktoren

        public MenuEntry(string text)
        {
            this.text = text;
        }

        #endregion Konstruktoren

        #region Methoden

        /// <summary>
        /// Updates thee menu entry.
        /// </summary>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Der "Wieviel-Pixel-pro-Sekunde"-Wert für die Blähungen.
            float fadeSpeed = (float)gameTime.ElapsedGameTime.TotalSeconds * 4;

            //Blähen
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeSpeed, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeSpeed, 0);
        }

        /// <summary>
        /// Zeichnet den Menüeintrag.
        /// Der Wiedererkennungswert kann differenziert werden.
        /// </summary>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Blähen.
            Color color = isSelected ? Color.Yellow : Color.White;

            // Die Aktuelle Zeit
            double time = gameTime.TotalGameTime.TotalSeconds;

            float pulsate = (float)Math.Sin(time * 6) + 1;

            float scale = 1 + pulsate * 0.05f * selectionFade;

            // Fade
            color *= screen.TransitionAlpha;

            // wir speichern mal schen den ScreenManager.
            ScreenManager screenManager = screen.ScreenManager;

            // Unser Stift.
            var spriteBatch = screenManager.SpriteBatch;

            // und die Schriftart.
            var font = screenManager.Font;

            //Jetzt malen wir mal.
            spriteBatch.DrawString(font, text, position, color, 0,
                                   Vector2.Zero, scale, SpriteEffects.None, 0);
        }

        /// <summary>
        /// Fragt die Höhe des Menüeintrags.
        /// </summary>
        public virtual int GetHeight(MenuScreen screen)
        {
            return screen.ScreenManager.Font.LineSpacing;
        }

        /// <summary>
        /// Fragt die Breite des Menüeintrags.
        /// Kann je nach Special Effects andere Werte liefern.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen)
        {
            return (int)screen.ScreenManager.Font.MeasureString(Text).X;
        }
        #endregion Methoden
    }
}
