/*
 * Draws an info panel for one tower type, read from the row of Globals.waveDS.Towers with the
 * given ID. The constructor caches that row, the "buy" icon, the cost and, when UpgradeTo is not
 * -1, the target tower's row and cost. Draw places the name beside the icon and stacks text lines
 * below it, 20 pixels apart. A counter advances only for lines actually drawn, so skipped optional
 * lines close the gap. Buy mode adds a price line at the top; otherwise an upgrade line can close
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace PokeTD
{
    class TowerDetail
    {
        int _towerId;
        Texture2D _towerTexture;

        #region Properties
        public int TowerId
        {
            get { return _towerId; }
            set { _towerId = value; }
        }

        public Texture2D TowerTexture
        {
            get { return _towerTexture; }
            set { _towerTexture = value; }
        }


        /// <summary>
        /// Chooses between the price line (buy mode) and the upgrade line (otherwise).
        /// </summary>
        bool buymode;

        int _cost = 0;


        int _upgradeCost = 0;
        
        public int Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }

        public int UpgradeCost
        {
            get { return _upgradeCost; }
            set { _upgradeCost = value; }
        }

        #endregion
        System.Data.DataRow towerrow;
        
        /// <summary>
        /// Vertical step between text lines. Its X of 0 keeps every line left-aligned.
        /// </summary>
        Vector2 lineHeight = new Vector2(0,20);
        Vector2 RenderRoot;
        SpriteFont[] fonts;
        /// <summary>
        /// Text begins 10 pixels below the bottom of the icon.
        /// </summary>
        Vector2 TextRenderRoot;
        System.Data.DataRow uptowerrow;
        bool canUpgrade = false;
        List<Texture2D> TypeTextures;
        /// <summary>
        /// First() throws when no tower row has the ID TID. The icon key joins "buy" and the ID,
        /// giving "buy7" for ID 7.
        /// </summary>
        public TowerDetail(int TID,Dictionary<string,Texture2D> towertex,Vector2 renderRoot,SpriteFont[] fnts,List<Texture2D> tt,bool buy)
        {
            towerrow = Globals.waveDS.Towers.Where(a => a.id == TID).First();
            _towerTexture = towertex["buy" + (towerrow["id"]).ToString()];
            fonts = fnts;
            RenderRoot = renderRoot;
            _cost = (int)towerrow["Cost"];
            TextRenderRoot = RenderRoot + new Vector2(0, _towerTexture.Height + 10);
            buymode = buy;
            TypeTextures = tt;
            // An UpgradeTo of -1 marks a final stage, and no upgrade row is looked up for it.
            if((int)towerrow["UpgradeTo"] != -1)
            {
                canUpgrade = true;
                uptowerrow = Globals.waveDS.Towers.Where(a => a.id == (int)towerrow["UpgradeTo"]).First();
                _upgradeCost = (int)uptowerrow["Cost"];
            }
        }
        /// <summary>
        /// pkdollar is drawn directly after the measured price or upgrade text, 3 pixels lower so
        /// it lines up with the glyphs.
        /// </summary>
        public void Draw(SpriteBatch sb,Texture2D pkdollar)
        {
            int lines = 0;
            sb.Draw(_towerTexture, RenderRoot, Color.White);
            sb.DrawString(fonts[0], (string)towerrow["name"], RenderRoot + new Vector2(_towerTexture.Width + 10, 0), Color.Black);
            if(buymode)
            {
                string buytext = "Preis: " + _cost.ToString() + " ";
                sb.DrawString(fonts[1], buytext, TextRenderRoot, Color.Black);
                sb.Draw(pkdollar, new Vector2(TextRenderRoot.X + fonts[1].MeasureString(buytext).X,TextRenderRoot.Y + 3), Color.Black);
                lines++;
            }
            // Type1 indexes TypeTextures. A second type icon goes 35 pixels to the right on the
            // same line, but only when Type2 is set and differs from Type1.
            sb.Draw(TypeTextures[(int)towerrow["Type1"]], TextRenderRoot + lineHeight * lines, Color.White);
            if ((int)towerrow["Type2"] != -1 && !towerrow["Type1"].Equals(towerrow["Type2"]))
            {
                sb.Draw(TypeTextures[(int)towerrow["Type2"]], TextRenderRoot + lineHeight * lines + new Vector2(35, 0), Color.White);
            }
            lines++;
            // At most one of these three capability lines applies. When a tower can attack both
            // air and ground, none is drawn.
            if(!(bool)towerrow["CanAttackAir"] && !(bool)towerrow["CanAttackGround"])
            {
                sb.DrawString(fonts[1], "Kann nicht angreifen", TextRenderRoot + lineHeight * (lines), Color.Black);
                lines++;
            }
            if((bool)towerrow["CanAttackAir"] && !(bool)towerrow["CanAttackGround"])
            {
                sb.DrawString(fonts[1], "Air-Only", TextRenderRoot + lineHeight * (lines), Color.Black);
                lines++;
            }
            if(!(bool)towerrow["CanAttackAir"] && (bool)towerrow["CanAttackGround"])
            {
                sb.DrawString(fonts[1], "Ground-Only", TextRenderRoot + lineHeight * (lines), Color.Black);
                lines++;
            }
            sb.DrawString(fonts[1], "Angriff:" + towerrow["AttackMin"].ToString() + " - " + towerrow["AttackMax"].ToString(), TextRenderRoot + lineHeight * (lines), Color.Black);
            lines++;
            sb.DrawString(fonts[1], "Range:" + towerrow["Range"].ToString(), TextRenderRoot + lineHeight * lines, Color.Black);
            lines++;
            sb.DrawString(fonts[1], (towerrow["AttackSpeed"]).ToString() + " Angriffe / Sekunde", TextRenderRoot + lineHeight * lines, Color.Black);
            if((string)towerrow["EffectName"] != "none")
            {
                lines++;
                sb.DrawString(fonts[1], "Effekt: " +  (towerrow["EffectProbability"]).ToString() + "% " + (string)towerrow["EffectName"], TextRenderRoot + lineHeight * (lines), Color.Black);
            }
            lines++;
            if(canUpgrade && !buymode)
            {
                string upgtext = "Entwickeln zu " + uptowerrow["name"].ToString() + ": " + _upgradeCost + " ";
                sb.DrawString(fonts[1], upgtext, TextRenderRoot + lineHeight * lines, Color.Black);
                // lineHeight.X is 0, so the icon's X depends only on the measured text width.
                sb.Draw(pkdollar, new Vector2(TextRenderRoot.X + lineHeight.X*lines + fonts[1].MeasureString(upgtext).X, TextRenderRoot.Y + lineHeight.Y*lines + 3), Color.Black);
                lines++;
            }
        }
    }
}
