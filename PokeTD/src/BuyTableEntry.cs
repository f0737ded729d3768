/*
 * Shows one buyable tower as a 92×92 clickable tile in the dashboard's buy table, holding its
 * texture, name, tower id, price and range. Update polls the mouse each frame and raises
 * TowerBuyTableEntryClicked on a fresh left press inside the tile. Draw paints the tile with its
 * name underneath and, while Chosen is set, a selection frame around it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace PokeTD
{
    class BuyTableEntry
    {
        #region Felder
        Texture2D _buytexture;
        string _Name;
        int _towerid;
        Vector2 _RenderRoot;
        /// <summary>
        /// Hit area for clicks, built once in the constructor from RenderRoot; setting RenderRoot
        /// later does not move it.
        /// </summary>
        Rectangle PosRect;
        /// <summary>
        /// Read when the entry is created, so a button already held at that moment is not treated
        /// as a new press.
        /// </summary>
        MouseState lastState = Mouse.GetState();

        SpriteFont _font;

        bool _chosen;
        Texture2D _chosenframe;

        int _preis;
        double _range;

        public event TowerBuyTableEntryEventHandler TowerBuyTableEntryClicked;
        #endregion Felder

        #region Eigenschaften

        public Texture2D Buytexture
        {
            get { return _buytexture; }
            set { _buytexture = value; }
        }

        public Texture2D Chosenframe
        {
            get { return _chosenframe; }
            set { _chosenframe = value; }
        }

        public String Name
        {
            get { return _Name; }
            set { _Name = value;}
        }

        public int TowerID
        {
            get { return _towerid; }
            set { _towerid = value; }
        }

        public Vector2 RenderRoot
        {
            get { return _RenderRoot;}
            set { _RenderRoot =value;}
        }

        public SpriteFont Font
        {
            get { return _font; }
            set { _font = value; }
        }

        public bool Chosen
        {
            get { return _chosen; }
            set { _chosen = value; }
        }

        public int Preis
        {
            get { return _preis; }
            set { _preis = value; }
        }

        public double Range
        {
            get { return _range; }
            set { _range = value; }
        }
        #endregion Eigenschaften
        #region Konstruktor
        ///<summary>
        ///Der Konstruktor
        ///</summary>
        public BuyTableEntry(Texture2D Pic,string name, int TID,Vector2 renderroot, SpriteFont fnt, Texture2D frame, int p, double trange)
        {
            _buytexture = Pic;
            _Name = name;
            _towerid = TID;
            _RenderRoot = renderroot;
            // The 92-pixel size matches the 92-pixel column step the dashboard uses when it lays
            // out entries, so neighbouring tiles touch but do not overlap.
            PosRect = new Rectangle((int)_RenderRoot.X, (int)_RenderRoot.Y, 92, 92);
            _font = fnt;
            _chosenframe = frame;
            _preis = p;
            _range = trange;
        }
        #endregion Konstruktor

        #region Methoden
        ///<summary>
        ///Updatet sich selbst.
        ///</summary>
        public void Update()
        {
            // A click counts only on the Released→Pressed edge between the previous and the
            // current poll, so holding the button fires once rather than every frame.
            MouseState newState = Mouse.GetState();
            // Wurde die linke Maustaste gerade gedrückt?
            if (lastState.LeftButton == ButtonState.Released && newState.LeftButton == ButtonState.Pressed)
            {
                if (PosRect.Contains(new Point(newState.X, newState.Y)))
                {
                    // The event is raised without checking for subscribers; the dashboard attaches
                    // its handler as soon as it creates the entry.
                    TowerBuyTableEntryClicked(this, new TowerBuyTableEntryEventArgs());
                }
            }

            // The mouse is polled again here instead of reusing newState, and that second reading
            // becomes the previous state for the next frame's edge check.
            lastState = Mouse.GetState();
        }
        ///<summary>
        ///Zeichnet sich selbst.
        ///</summary>
        public void Draw(SpriteBatch sb)
        {
            sb.Draw(_buytexture, _RenderRoot, Color.White);
            // The name sits 90 pixels below the tile's top-left corner, which is the bottom edge
            // of the 92-pixel tile, shifted 2 pixels right.
            sb.DrawString(_font, _Name, _RenderRoot + new Vector2(2, 90), Color.Black);
            if (_chosen)
                sb.Draw(_chosenframe, _RenderRoot - new Vector2(2, 2), Color.White);
        }
        #endregion Methoden
    }
}
