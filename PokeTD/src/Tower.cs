/*
 * A tower on the map. It takes its values from its row of the map's tower table, aims at a creep
 * in its range that it can hit, fires homing bullets at it AttackSpeed times a second, and on a hit
 * takes AttackMin to AttackMax from the creep's HP and may put an effect (stun, slow, burn) on it.
 * A left click on its tile raises Clicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PokeData;

namespace PokeTD
{
    public class Tower
    {
        #region Felder

        public static Texture2D TowerBase;

        /// <summary>
        /// Seconds that a stun, slow or burn lasts.
        /// </summary>
        const float EffectDuration = 2f;

        static Random Random = new Random();

        Texture2D texture;
        Texture2D bulletTexture;
        WavesDS.TowersRow row;

        List<Bullet> bullets = new List<Bullet>();
        List<TowerEffect> effects = new List<TowerEffect>();
        float attackTimer;
        MouseState lastState = Mouse.GetState();

        public event ClickedEventArgsHandler Clicked;

        #endregion Felder

        #region Eigenschaften

        /// <summary>
        /// The tile of the tower.
        /// </summary>
        public Vector2 Position { get; set; }

        /// <summary>
        /// The middle of the tower's tile in map pixels.
        /// </summary>
        public Vector2 Center
        {
            get { return Position * new Vector2(Block.BlockWidth, Block.BlockHeight) + new Vector2(Block.BlockWidth / 2, Block.BlockHeight / 2); }
        }

        public int TowerType { get { return row.id; } }

        public int Cost { get { return row.Cost; } }

        /// <summary>
        /// The tower this one evolves into; -1: none.
        /// </summary>
        public int UpgradeTo { get { return (int)row["UpgradeTo"]; } }

        /// <summary>
        /// In pixels.
        /// </summary>
        public double Range { get { return row.Range; } }

        public Creep Target { get; set; }

        #endregion Eigenschaften

        #region Konstruktor

        public Tower(int towerType, Texture2D texture, Texture2D bulletTexture)
        {
            row = Globals.waveDS.Towers.Where(a => a.id == towerType).First();
            this.texture = texture;
            this.bulletTexture = bulletTexture;
        }

        #endregion Konstruktor

        #region Methoden

        bool CanAttack(Creep creep)
        {
            return (bool)row[creep.isFlying ? "CanAttackAir" : "CanAttackGround"];
        }

        bool InRange(Creep creep)
        {
            return Vector2.Distance(Center, creep.Center) <= Range;
        }

        /// <summary>
        /// Aims at the first spawned, living creep in range that the tower can hit.
        /// </summary>
        public void ChooseTarget(List<Creep> creeps)
        {
            Target = creeps.FirstOrDefault(c => c.isSpawned && !c.isDead && CanAttack(c) && InRange(c));
        }

        public void Update(GameTime gameTime, List<Creep> creeps, Vector2 renderRoot)
        {
            if (Target != null && (Target.isDead || !InRange(Target)))
                Target = null;

            if (Target == null)
                bullets.Clear();

            attackTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (Target != null && attackTimer >= 1 / (double)row["AttackSpeed"])
            {
                attackTimer = 0;
                Bullet bullet = new Bullet(bulletTexture, Vector2.Normalize(Target.Center - Center));
                bullet.Position = Center - new Vector2(bulletTexture.Width / 2, bulletTexture.Height / 2);
                bullets.Add(bullet);
            }

            foreach (Bullet bullet in bullets.ToArray())
            {
                bullet.Direction = Vector2.Normalize(Target.Center - bullet.Center);
                bullet.Update(gameTime);

                if (Vector2.Distance(bullet.Center, Target.Center) < Block.BlockWidth / 2)
                {
                    bullets.Remove(bullet);
                    Hit(Target);

                    // A dead creep must not be hit again: it would pay a second time.
                    if (Target.isDead)
                    {
                        Target = null;
                        bullets.Clear();
                        break;
                    }
                }
            }

            // An effect is updated once more after it has run out, so that it clears its flag.
            foreach (TowerEffect effect in effects)
                effect.Update(gameTime);
            effects.RemoveAll(e => !e.Alive);

            MouseState mouseState = Mouse.GetState();
            Rectangle tile = new Rectangle((int)(Position.X * Block.BlockWidth + renderRoot.X), (int)(Position.Y * Block.BlockHeight + renderRoot.Y), Block.BlockWidth, Block.BlockHeight);
            if (lastState.LeftButton == ButtonState.Released && mouseState.LeftButton == ButtonState.Pressed &&
                tile.Contains(mouseState.X, mouseState.Y) && Clicked != null)
            {
                Clicked(this, new ClickedEventArgs());
            }
            lastState = mouseState;
        }

        void Hit(Creep creep)
        {
            creep.HP -= Random.Next((int)row["AttackMin"], (int)row["AttackMax"] + 1);

            if (!creep.isDead && Random.Next(100) < (int)row["EffectProbability"])
            {
                TowerEffect effect = TowerEffect.Get((string)row["EffectName"], creep, EffectDuration);
                if (effect != null)
                    effects.Add(effect);
            }
        }

        /// <summary>
        /// Draws the base, the tower turned towards its target (frames up, left, down, right),
        /// its bullets and its effects.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 renderRoot)
        {
            Vector2 drawPosition = Position * new Vector2(Block.BlockWidth, Block.BlockHeight) + renderRoot;

            int frame = 64;
            if (Target != null)
            {
                Vector2 toTarget = Target.Center - Center;
                if (Math.Abs(toTarget.X) > Math.Abs(toTarget.Y))
                    frame = toTarget.X < 0 ? 32 : 96;
                else
                    frame = toTarget.Y < 0 ? 0 : 64;
            }

            spriteBatch.Draw(TowerBase, drawPosition, Color.White);
            spriteBatch.Draw(texture, drawPosition, new Rectangle(frame, 0, Block.BlockWidth, Block.BlockHeight), Color.White);

            foreach (Bullet bullet in bullets)
                spriteBatch.Draw(bulletTexture, bullet.Position + renderRoot, Color.White);

            foreach (TowerEffect effect in effects)
                effect.Draw(spriteBatch, renderRoot);
        }

        #endregion Methoden
    }
}
