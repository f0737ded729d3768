/*
 * Holds one player's money, lives and placed towers, and links tower building to the map's
 * pathing. PlaceTower checks the target block and the player's money, marks the block as occupied
 * and, when the block lies on the current default path, recomputes that path from the start block;
 * if no route remains, it undoes the mark and refuses the placement. Towers made by placing or
 * upgrading are announced through TowerCreated, then added to the list that Update and Draw walk
 * each frame. Update gives every tower the creeps of all uncleared waves, and Draw also paints a
 * placement preview under the mouse. Setting Lives posts a message on a loss and raises OnGameLost
 * when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace PokeTD
{
    class Player
    {
        string _name;
        int _money;
        int _lives;
        Map map;
        List<Texture2D> towerTextures;
        List<Texture2D> bulletTextures;
        List<Texture2D> gfxTextures;
        Texture2D rangeTexture;
        SoundEffect towerPlaceSound;
        /// <summary>
        /// Incremented by Wave when one of its creeps dies, and weighted in GetScore.
        /// </summary>
        public int KillCount = 0;
        public event TowerCreatedEventHandler TowerCreated;
        public event GameLostEventHandler OnGameLost;
        /// <summary>
        /// Towers the player owns. Update and Draw iterate over them, and UpgradeTower swaps an
        /// entry for its upgraded form.
        /// </summary>
        List<Tower> towers = new List<Tower>();
        public Player(Map map, List<Texture2D> towerTextures, List<Texture2D> bulletTextures, List<Texture2D> gfxTextures,
        string name, int money, int lives, SoundEffect towerPlaceSound, Texture2D rangetex)
        {
            this.map = map;
            this.towerTextures = towerTextures;
            this.bulletTextures = bulletTextures;
            this.gfxTextures = gfxTextures;
            _name = name;
            _money = money;
            _lives = lives;
            rangeTexture = rangetex;
            this.towerPlaceSound = towerPlaceSound;
        }
        /// <summary>
        /// pos is in block coordinates: it is cast to int for GetBlock and compared with the start
        /// and end block positions. The method returns false without changing anything when the
        /// block is not walkable, is the start or end block, or the player has less money than
        /// Preis, for example 49 money against a Preis of 50.
        /// </summary>
        public bool PlaceTower(BuyTableEntry towerType,Vector2 pos)
        {
            if(!map.GetBlock((int)pos.X,(int)pos.Y).isWalkable() || pos == map.StartBlock.Position ||
                pos == map.EndBlock.Position || _money < towerType.Preis)
            {
                return false;
            }
            // A tower off the current default path cannot block it, so the route is recomputed
            // only in this case.
            bool overpath = map.DefaultPath.Contains(pos);
            // The block must be marked before the search so that pathToEndBlock routes around the
            // new tower.
            map.GetBlock((int)pos.X,(int)pos.Y).HasTower = true;
            if(overpath)
            {
                // A null result means the tower would cut the start off from the end, so the mark
                // is cleared again and the placement is refused.
                List<Vector2> tp = map.pathToEndBlock(map.StartBlock,false);
                if(tp == null)
                {
                    map.GetBlock((int)pos.X, (int)pos.Y).HasTower = false;
                    return false;
                }
                // Creeps receive map.DefaultPath only when a Wave is built or when
                // Wave.UpdatePaths runs.
                map.DefaultPath = tp;
            }
            // The tower ID indexes both texture lists, so each list needs an entry for every tower
            // ID.
            Tower twr = new Tower(towerType.TowerID,towerTextures[towerType.TowerID],bulletTextures[towerType.TowerID]);
            // Subscribers receive the tower before its Position is set and before it joins the
            // list.
            TowerCreated(this, new TowerCreatedEventArgs(),twr);
            twr.Position = pos;
            towers.Add(twr);
            towerPlaceSound.Play();
            return true;
        }
        /// <summary>
        /// Refunds half of Cost using integer division, so a cost of 75 gives back 37. Clearing
        /// HasTower frees the block for building. DefaultPath is not recomputed here.
        /// </summary>
        public void RemoveTower(Tower t)
        {
            towers.Remove(t);
            map.GetBlock((int)t.Position.X, (int)t.Position.Y).HasTower = false;
            _money += t.Cost/2;
        }
        /// <summary>
        /// An UpgradeTo of -1 or lower means the tower has no upgrade. The new tower is built first
        /// so its Cost can be read; if the player cannot afford it, nothing changes. Otherwise it
        /// takes the old tower's position and the player pays the full new cost with no refund for
        /// the old tower.
        /// </summary>
        public void UpgradeTower(Tower t)
        {
            if (t.UpgradeTo > -1)
            {
                Tower twr = new Tower(t.UpgradeTo, towerTextures[t.UpgradeTo], bulletTextures[t.UpgradeTo]);
                if (twr.Cost > _money)
                    return;
                twr.Position = t.Position;
                TowerCreated(this, new TowerCreatedEventArgs(), twr);
                towers.Remove(t);
                towers.Add(twr);
                _money -= twr.Cost;
            }
        }
        /// <summary>
        /// For each tower the creep list is rebuilt from every uncleared wave, including creeps
        /// that are unspawned or dead. A tower chooses a new target only when it has none, and
        /// Tower.Update receives the same list.
        /// </summary>
        public void Update(GameTime gameTime,Waves waves)
        {
            foreach(Tower t in towers)
            {
                List<Creep> crp = new List<Creep>();
                foreach(Wave w in waves.WavesList)
                {
                    if(!w.WaveCleared)
                    {
                        crp.AddRange(w.Creeps);
                    }
                }
                if (t.Target == null) 
                    t.ChooseTarget(crp);
                t.Update(gameTime, crp,map.RenderRoot);
            }
        }
        /// <summary>
        /// Towers are drawn first so the preview appears on top of them. The preview shows only
        /// when active is true and the mouse is inside the map's pixel area.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch,BuyTableEntry towerChosen,bool active)
        {
            foreach (Tower t in towers)
            {
                t.Draw(spriteBatch, map.RenderRoot);
            }
            MouseState mouse = Mouse.GetState();
            if (mouse.X >= map.RenderRoot.X && mouse.X < map.Width * Block.BlockWidth + map.RenderRoot.X &&
                mouse.Y >= map.RenderRoot.Y && mouse.Y < map.Height * Block.BlockHeight + map.RenderRoot.Y)
            {
                // Converts mouse pixels to block indices, and the clamp keeps the index inside the
                // grid. With RenderRoot.X of 100, mouse.X of 170 and a block width of 32, the
                // column is 70 / 32 = 2.
                int x = (int)MathHelper.Clamp((mouse.X - (int)map.RenderRoot.X) / Block.BlockWidth, 0, map.Width - 1);
                int y = (int)MathHelper.Clamp((mouse.Y - (int)map.RenderRoot.Y) / Block.BlockHeight, 0, map.Height - 1);

                if (active)
                {
                    //Reichweiten-Indikator
                    if (towerChosen != null)
                    {
                        // The range square has sides of 2·ceil(Range) and is centred 16 pixels
                        // right of and below the block's corner. For Range 80.3, ceil gives 81, so
                        // the square starts 65 pixels before the corner and is 162 pixels wide,
                        // which puts its centre at +16.
                        Vector2 tp = map.RenderRoot + new Vector2(x, y) * new Vector2(Block.BlockWidth, Block.BlockHeight) - new Vector2((int)Math.Ceiling(towerChosen.Range) - 16, (int)Math.Ceiling(towerChosen.Range) - 16);
                        Rectangle r2 = new Rectangle((int)tp.X, (int)tp.Y, (int)Math.Ceiling(towerChosen.Range) * 2, (int)Math.Ceiling(towerChosen.Range) * 2);
                        spriteBatch.Draw(rangeTexture, r2, new Color(255, 255, 255, 50));
                        //Turm Transparenz
                        spriteBatch.Draw(towerTextures[towerChosen.TowerID], map.RenderRoot + new Vector2(x, y) * new Vector2(Block.BlockWidth, Block.BlockHeight), new Rectangle(64, 0, 32, 32), new Color(255, 255, 255, 50));
                    }
                    //Block Markierung
                    if (!map.GetBlock(x, y).isWalkable() || map.GetBlock(x, y).Position == map.StartBlock.Position || map.GetBlock(x, y).Position == map.EndBlock.Position)
                    {
                        // gfxTextures[1] marks blocks that PlaceTower would reject because of
                        // their position (not walkable, start or end); gfxTextures[0] marks the
                        // rest. Money is not considered here.
                        spriteBatch.Draw(gfxTextures[1], map.RenderRoot + new Vector2(x, y) * new Vector2(Block.BlockWidth, Block.BlockHeight), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(gfxTextures[0], map.RenderRoot + new Vector2(x, y) * new Vector2(Block.BlockWidth, Block.BlockHeight), Color.White);
                    }
                }
            }
        }
        
        #region Properties
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int Money
        {
            get { return _money; }
            set { _money = value; }
        }
        public int Lives
        {
            get { return _lives; }
            // A decrease posts a dark red message giving the number of lives lost. OnGameLost is
            // raised only when the new value is exactly 0.
            set {
                if (value < _lives)
                {
                    Globals.MessageSystem.AddMessage("Du hast " + (_lives - value).ToString() + " Leben verloren!", Color.DarkRed);
                }
                _lives = value; 
                if (_lives == 0)
                {
                    OnGameLost(this, new GameLostEventArgs());
                }
            }
        }

        public Map Map
        {
            get { return map; }
            set { map = value; }
        }

        #endregion

        /// <summary>
        /// A weighted sum, truncated toward zero and floored at 0. With 100 kills, 10 towers, time
        /// 600 and 200 money: 70 − 0.2 − 30 + 40 = 79.8, which becomes 79.
        /// </summary>
        public int GetScore(float time)
        {
            int r = (int)((KillCount*0.7) - (towers.Count*0.02) - (time*0.05) + (Money*0.2) );
            if(r < 0)
            {
                r = 0;
            }
            return r;
        }
    }
}
