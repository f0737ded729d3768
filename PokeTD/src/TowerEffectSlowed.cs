/*
 * Applies a timed slow to a creep. The constructor scatters a random burst of particles around the
 * creep, all sharing one texture that is loaded on first use. Each Update copies the effect's
 * Alive state into the creep's isSlowed flag, so the flag clears once the effect expires.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PokeTD
{
    class TowerEffectSlowed : TowerEffect
    {
        // static variables
        static Texture2D EffectTexture;

        public TowerEffectSlowed(float lifeTime, Creep creep)
            : base(lifeTime, creep)
        {
            // A creep that is already slowed or stunned gets no new particle burst.
            if (creep.isSlowed || creep.isStunned) return;

            if(EffectTexture == null)
                EffectTexture = Globals.Content.Load<Texture2D>("MiscGfx/tower_slow");

            for (int i = 0; i < Random.Next(15, 35); i++)
            {
                // Random.Next's upper bound is exclusive, so offsets fall in -20..19 and velocity
                // components in -6..5; the +16 centres the scatter 16 pixels in from the creep's
                // origin.
                int distX = Random.Next(-20, 20);
                int distY = Random.Next(-20, 20);

                int vx = Random.Next(-6, 6);
                int vy = Random.Next(-6, 6);

                Particles.Add(new TowerEffectParticle(new Vector2(distX + 16f, distY + 16f), new Vector2(vx, vy), lifeTime, EffectTexture, creep));
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if(Alive)
                this.Creep.isSlowed = true;
            else
                this.Creep.isSlowed = false;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 renderRoot)
        {
            base.Draw(spriteBatch, renderRoot);
        }
    }

    class TowerEffectParticle {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Lifetime;
        public Texture2D Texture;

        public Creep Creep;

        public TowerEffectParticle(Vector2 pos, Vector2 vel, float time, Texture2D tex, Creep creep = null)
        {
            Position = pos;
            Velocity = vel;
            Lifetime = time;
            Texture = tex;
            Creep = creep;
        }
    }
}
