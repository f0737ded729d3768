/*
 * A burn effect on one creep: it adds a cloud of drifting particles around the creep and, while
 * alive, takes a twentieth of the creep's current HP once per second. The base TowerEffect tracks
 * lifetime, particles and Alive; this class adds only the damage timer.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    class TowerEffectBurn : TowerEffect
    {
        #region Felder

        /// <summary>
        /// Static, so the texture is loaded on the first burn and shared by all later ones.
        /// </summary>
        private static Texture2D EffectTexture;
        /// <summary>
        /// Starts at 0, so the first Update while alive deals damage right away.
        /// </summary>
        private float damageTimer;

        #endregion Felder

        #region Konstruktor

        public TowerEffectBurn(float lifeTime, Creep creep)
            : base(lifeTime, creep)
        {
            if (EffectTexture == null)
            {
                EffectTexture = Globals.Content.Load<Texture2D>("MiscGfx/tower_burn");
            }

            // Each particle starts at a random offset of about ±20 pixels from (16,16) and moves
            // with a random velocity of about ±6, for the full effect lifetime.
            int particleCount = Random.Next(15, 35);
            for (int i = 0; i < particleCount; i++)
            {
                int distX = Random.Next(-20, 20);
                int distY = Random.Next(-20, 20);
                int movX = Random.Next(-6, 6);
                int movY = Random.Next(-6, 6);
                Particles.Add(new TowerEffectParticle(new Vector2(distX + 16, distY + 16), new Vector2(movX, movY),
                lifeTime, EffectTexture, creep));
            }
        }

        #endregion Konstruktor

        #region Methoden

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Alive)
            {
                damageTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (damageTimer <= 0)
                {
                    // Damage scales with current HP and uses integer division. Example: 100 → 95 →
                    // 91 (95/20 = 4); once HP is below 20 a tick removes nothing, so burning alone
                    // never kills.
                    this.Creep.HP -= (int)(this.Creep.HP / 20);
                    // Resets the countdown to one second of game time, measured against
                    // ElapsedGameTime.
                    damageTimer = 1;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 renderRoot)
        {
            base.Draw(spriteBatch, renderRoot);
        }

        #endregion Methoden
    }
}
