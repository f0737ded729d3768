/*
 * Runs one wave of creeps. It builds them all up front, releases them one at a time at the start
 * block, moves spawned creeps along their block paths, and reports deaths and escapes to the
 * player. Start assigns current paths and sets WaveStarted, and Update does nothing before that. A
 * death pays money, counts a kill, queues a rising "+money" label and emits a particle showing the
 * creep's current sprite frame; a creep that runs out of path costs one life. The wave becomes
 * cleared in Update once no creep is alive and no labels remain, and the death handler also raises
 * OnWaveCleared when CreepsAlive reports zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PokeTD
{
    class Wave
    {
        int _waveID = 0;
        string _Name;
        /// <summary>
        /// Counts down from creepCount as creeps are released. Together with Creeps.Count it picks
        /// the next creep to spawn.
        /// </summary>
        int _creepsToSpawn = 0;
        bool _waveStarted = false;
        bool _waveCleared = false;
        Texture2D creepTexture;
        int _secondsToNextWave;
        double _spawnTime;
        SoundEffect deathsound;
        /// <summary>
        /// Shared 1×1 white texture, created on first use in Draw and tinted red or green for
        /// health bars.
        /// </summary>
        static Texture2D healthbarTexture;
        #region Properties
        List<Creep> _creeps = new List<Creep>();

        public List<Creep> Creeps
        {
            get { return _creeps; }
            set { _creeps = value; }
        }

        public int WaveID
        {
            get { return _waveID; }
            set { _waveID = value; }
        }


        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }


        public int CreepsToSpawn
        {
            get { return _creepsToSpawn; }
            set { _creepsToSpawn = value; }
        }


        public bool WaveStarted
        {
            get { return _waveStarted; }
            set { _waveStarted = value; }
        }

        public bool WaveCleared
        {
            get { return _waveCleared; }
            set { _waveCleared = value; }
        }

        public int SecondsToNextWave
        {
            get { return _secondsToNextWave; }
            set { _secondsToNextWave = value; }
        }

        public double SpawnTime
        {
            get { return _spawnTime; }
            set { _spawnTime = value; }
        }

        #endregion
        /// <summary>
        /// Seconds since the last creep was spawned.
        /// </summary>
        float spawnTimer = 0.0f;
        public event WaveEventHandler OnWaveCleared;
        Map map;
        Player player;
        /// <summary>
        /// Each entry holds the label's age in seconds, the money amount, and its x and y position
        /// in map pixels.
        /// </summary>
        List<float[]> moneyDrawData = new List<float[]>(); 
        /// <summary>
        /// All creeps are created unspawned. Flying creeps get map.FlyingPath and the rest get
        /// map.DefaultPath. Both handlers are subscribed on each creep.
        /// </summary>
        public Wave(Map map,Player player,Texture2D creepTexture,int ID,string waveName, int creepType,int creepCount,
            int sectonext,double spawnTime, SoundEffect csound)
        {
            deathsound = csound;
            _waveID = ID;
            _Name = waveName;
            _creepsToSpawn = creepCount;
            _secondsToNextWave = sectonext;
            _spawnTime = spawnTime;
            this.creepTexture = creepTexture;
            this.map = map;
            this.player = player;

            for(int i =0;i<creepCount;i++)
            {
                Creeps.Add(new Creep(creepType));
                if(Creeps[Creeps.Count-1].isFlying)
                {
                    Creeps[Creeps.Count - 1].Path = map.FlyingPath;
                }
                else
                {
                    Creeps[Creeps.Count - 1].Path = map.DefaultPath;
                }
                Creeps[Creeps.Count - 1].OnCreepDeath += new CreepEventHandler(CreepDeathHandler);
                Creeps[Creeps.Count - 1].OnCreepSave += new CreepEventHandler(CreepSaveHandler);
            }
        }

        /// <summary>
        /// sender is the creep that died. The death sound plays at 40% volume.
        /// </summary>
        void CreepDeathHandler(object sender, CreepEventArgs e)
        {
            deathsound.Play(0.4f, 0.0f, 0.0f);
            if(CreepsAlive() == 0 && OnWaveCleared != null)
            {
                _waveCleared = true;
                OnWaveCleared(this,new WaveEventArgs());
            }
            Creep crp = (Creep)sender;
            player.Money += crp.MoneyPerKill;
            player.KillCount++;
            moneyDrawData.Add(new float[] { 0.0f,crp.MoneyPerKill,crp.Position.X,crp.Position.Y });
            int sourceX = 0;
            int sourceY = 0;
            // Sprite sheet columns are 32 pixels wide: Up 0, Left 32, Down 64, Right 96. The
            // second row (y 32) is used in the latter half of the 0.6 s animation cycle.
            switch(crp.Direction)
            {
                case Direction.Up:
                    {
                        sourceX = 0;
                        break;
                    }
                case Direction.Left:
                    {
                        sourceX = 32;
                        break;
                    }
                case Direction.Down:
                    {
                        sourceX = 64;
                        break;
                    }
                case Direction.Right:
                    {
                        sourceX = 96;
                        break;
                    }
            }
            if(crp.AnimationCounter > 0.3)
            {
                sourceY = 32;
            }
            // Adding 16 on each axis moves the particle origin to the centre of the 32-pixel
            // creep.
            Globals.ParticleSystem.AddTexture(creepTexture, crp.Position + this.Map.RenderRoot + new Vector2(16f,16f), 0.35f,0.0f,50,new Rectangle(sourceX,sourceY,32,32));
        }
        /// <summary>
        /// Called through the creep's event and also directly from Update with null arguments, so e
        /// must not be read here.
        /// </summary>
        void CreepSaveHandler(object sender, CreepEventArgs e)
        {
            
            player.Lives -= 1;
        }
        public int CreepsAlive()
        {
            int count = 0;
            foreach(Creep c in Creeps)
            {
                if(!c.isDead)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Index Creeps.Count − _creepsToSpawn releases creeps in list order. With 10 creeps, 10
        /// remaining gives index 0 and 1 remaining gives index 9. The start block's grid position
        /// is scaled to pixels.
        /// </summary>
        void SpawnSingleCreep()
        {
            Creeps[Creeps.Count - _creepsToSpawn].Position = new Vector2(map.StartBlock.X * Block.BlockWidth,map.StartBlock.Y * Block.BlockHeight);
            Creeps[Creeps.Count - _creepsToSpawn].isSpawned = true;
        }
        public bool Start()
        {
            if (!WaveStarted)
            {
                // Paths are assigned while WaveStarted is still false, so every creep takes the
                // map's current path.
                UpdatePaths();
                WaveStarted = true;
                return true;
                
            }
            return false;
        }
        public void UpdatePaths()
        {
            foreach(Creep c in Creeps)
            {
                // A creep still at (0,0) counts as not yet moved and takes the map's path. Any
                // other creep is rerouted from its next waypoint Path[0], which is put back at the
                // front so the creep finishes its current step. A creep whose only waypoint is the
                // last one keeps its path.
                if ((WaveStarted && c.Position.X == 0 && c.Position.Y == 0) || !WaveStarted)
                {
                    if (c.isFlying)
                        c.Path = map.FlyingPath;
                    else
                    {
                        c.Path = map.DefaultPath;
                    }
                }
                else if(c.Path.Count > 1)
                {
                    Vector2 temp = c.Path[0];
                    c.Path = map.pathToEndBlock(map.GetBlock((int)temp.X, (int)temp.Y), c.isFlying);
                    c.Path.Insert(0, temp);
                }
            }
        }
        /// <summary>
        /// The first creep spawns on the first started frame, because _creepsToSpawn still equals
        /// the creep count. Later creeps spawn once the timer exceeds SpawnTime, so with 0.5 the
        /// second appears just over half a second later.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if(WaveStarted)
            {
                if (_creepsToSpawn > 0)
                {
                    spawnTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if(spawnTimer > _spawnTime || _creepsToSpawn == _creeps.Count)
                    {
                        SpawnSingleCreep();
                        _creepsToSpawn--;
                        spawnTimer = 0.0f;

                    }
                }
                for(int i = 0;i < Creeps.Count;i++)
                {
                    if(!Creeps[i].isDead)
                    {
                        if (Creeps[i].Path.Count > 0)
                        {
                            if (Creeps[i].isSpawned)
                            {
                                Creeps[i].AnimationCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                if (Creeps[i].AnimationCounter > 0.6)
                                {
                                    Creeps[i].AnimationCounter = 0;
                                }
                                // Waypoints are in blocks and are scaled to pixels. A creep within
                                // one step (Speed / 10 pixels) snaps onto the waypoint and drops
                                // it, so it never overshoots.
                                if (Vector2.Distance(Creeps[i].Position, Creeps[i].Path[0] * new Vector2(Block.BlockWidth, Block.BlockHeight)) < (float)Creeps[i].Speed / 10.0)
                                {
                                    Creeps[i].Position = Creeps[i].Path[0] * new Vector2(Block.BlockWidth, Block.BlockHeight);
                                    Creeps[i].Path.RemoveAt(0);
                                }
                                else
                                {
                                    Vector2 move = Creeps[i].Path[0] * new Vector2(Block.BlockWidth, Block.BlockHeight) - Creeps[i].Position;
                                    move.Normalize();
                                    // Direction changes only for an exact axis-aligned unit
                                    // vector. A diagonal move keeps the previous facing.
                                    if (move == new Vector2(1, 0))
                                        Creeps[i].Direction = Direction.Right;
                                    if (move == new Vector2(-1, 0))
                                        Creeps[i].Direction = Direction.Left;
                                    if (move == new Vector2(0, 1))
                                        Creeps[i].Direction = Direction.Down;
                                    if (move == new Vector2(0, -1))
                                        Creeps[i].Direction = Direction.Up;

                                    // The step is a fixed Speed / 10 pixels per frame and does not
                                    // depend on elapsed time.
                                    Creeps[i].Position += Vector2.Multiply(move, Creeps[i].Speed / 10.0f);
                                }
                            }
                        }
                        else
                        {
                            // An empty path means the creep reached the end. It is marked dead and
                            // charged as an escape, and because OnCreepDeath is not raised, no
                            // money or kill is awarded.
                            Creeps[i].isDead = true;
                            CreepSaveHandler(Creeps[i], null);
                        }
                    }
                    // Clearing waits until all money labels have expired.
                    if(CreepsAlive() == 0 && moneyDrawData.Count == 0)
                    {
                        WaveStarted = false;
                        WaveCleared = true;
                    }
                }
                // Each label ages, rises 1 pixel per frame and is removed after 0.5 s. The i--
                // makes the loop revisit the entry that shifted into the freed slot.
                for(int i = 0;i < moneyDrawData.Count;i++)
                {
                    moneyDrawData[i][0] += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    moneyDrawData[i][3] -= 1;
                    if(moneyDrawData[i][0] > 0.5f)
                    {
                        moneyDrawData.Remove(moneyDrawData[i]);
                        i--;
                    }
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch,SpriteFont font)
        {
            foreach (Creep c in Creeps)
            {
                if (!c.isDead && c.isSpawned)
                {
                    int sourceX = 0;
                    int sourceY = 0;
                    switch (c.Direction)
                    {
                        case Direction.Up:
                            {
                                sourceX = 0;
                                break;
                            }
                        case Direction.Left:
                            {
                                sourceX = 32;
                                break;
                            }
                        case Direction.Down:
                            {
                                sourceX = 64;
                                break;
                            }
                        case Direction.Right:
                            {
                                sourceX = 96;
                                break;
                            }
                    }
                    if (c.AnimationCounter > 0.3)
                    {
                        sourceY = 32;
                    }
                    Vector2 crppos = map.RenderRoot + c.Position;
                    spriteBatch.Draw(creepTexture, crppos, new Rectangle(sourceX, sourceY, 32, 32), Color.White);

                    #region healthbars
                    // The bar is 24×4 pixels, starting 4 pixels in from the sprite's left edge.
                    // Its green part is HP·24/MaxHP wide, so HP 30 of 120 shows 6 pixels of green.
                    if (c.HP < c.MaxHP)
                    {
                        if (healthbarTexture == null)
                        {
                            healthbarTexture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                            healthbarTexture.SetData<Color>(new Color[] { Color.White });
                        }
                        Rectangle s1 = new Rectangle((int)crppos.X + 4, (int)crppos.Y, 24, 4);
                        Rectangle s2 = new Rectangle((int)crppos.X + 4, (int)crppos.Y, (int)(c.HP * 24f / c.MaxHP), 4);
                        spriteBatch.Draw(healthbarTexture, s1, Color.Red);
                        spriteBatch.Draw(healthbarTexture, s2, Color.Green);
                    }
                    #endregion

                }
            }
            foreach(float[] f in moneyDrawData)
            {
                // Labels share the map's render root with the creeps, so they appear where the
                // creep died.
                spriteBatch.DrawString(font,"+" + ((int)f[1]).ToString(),new Vector2(f[2],f[3]) + map.RenderRoot,Color.OrangeRed);
            }
        }

        public Map Map
        {
            get { return map; }
            set { map = value; }
        }

    }
}
