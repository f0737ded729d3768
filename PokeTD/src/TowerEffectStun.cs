/*
 * A stun effect on one creep: while alive it keeps the creep's isStunned flag set, and it clears
 * the flag once the effect expires. Particles are added only when the creep was not already
 * stunned, so a second stun on a stunned creep adds no new cloud. Lifetime and particle handling
 * come from the base TowerEffect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    class TowerEffectStun : TowerEffect
    {
        #region Felder

        /// <summary>
        /// Shared texture, loaded once on the first stun.
        /// </summary>
        private static Texture2D EffectTexture;

        #endregion Felder

        #region Konstruktor

        public TowerEffectStun(float lifeTime, Creep creep)
            : base(lifeTime, creep)
        {
            if (EffectTexture == null)
            {
                EffectTexture = Globals.Content.Load<Texture2D>("MiscGfx/tower_stun");
            }

            if (!creep.isStunned)
            {
                for (int i = 0; i < Random.Next(15, 35); i++)
                {
                    int distX = Random.Next(-20, 20);
                    int distY = Random.Next(-20, 20);
                    int movX = Random.Next(-6, 6);
                    int movY = Random.Next(-6, 6);
                    Particles.Add(new TowerEffectParticle(new Vector2(distX + 16, distY + 16), new Vector2(movX, movY),
                    lifeTime, EffectTexture, creep));
                }
            }
        }

        #endregion Konstruktor

        #region Methoden

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (Alive)
            {
                // The flag is set again on every update while alive, and the first update after
                // expiry clears it.
                this.Creep.isStunned = true;
            }
            else
            {
                this.Creep.isStunned = false;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 renderRoot)
        {
            base.Draw(spriteBatch, renderRoot);
        }

        #endregion Methoden
    }
}
