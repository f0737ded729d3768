/*
 * Base class for timed effects attached to a creep, plus a factory that maps effect names to
 * subclasses. Update counts LifeTime down in seconds and moves each particle by its velocity. Draw
 * renders particles only while Alive, which turns false once the creep dies or the time runs out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace PokeTD
{
    class TowerEffect
    {
        protected float LifeTime;
        protected Creep Creep;
        protected List<TowerEffectParticle> Particles;

        public TowerEffect(float lifeTime, Creep creep)
        {
            LifeTime = lifeTime;
            Creep = creep;
            Particles = new List<TowerEffectParticle>();
        }

        public virtual void Update(GameTime gameTime)
        {
            LifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            foreach (var particle in Particles)
            {
                particle.Position += particle.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 renderRoot)
        {
            if (Alive)
            {
                foreach (var particle in Particles)
                {
                    // A particle's position is an offset from its own Creep's position, so
                    // particles follow the creep as it moves.
                    spriteBatch.Draw(particle.Texture, particle.Position + particle.Creep.Position + renderRoot, Color.White);
                }
            }
        }

        public bool Alive
        {
            get 
            { 
                return !Creep.isDead && LifeTime > 0; 
            }
        }

        /// <summary>
        /// Unknown names return null, so callers must check the result. Note the argument order:
        /// the factory takes lifeTime last, while the constructors take it first.
        /// </summary>
        public static TowerEffect Get(string name, Creep creep, float lifeTime)
        {
            switch (name)
            {
                case "creep.stun":
                    return new TowerEffectStun(lifeTime, creep);
                case "creep.slow":
                    return new TowerEffectSlowed(lifeTime, creep);
                case "creep.burn":
                    return new TowerEffectBurn(lifeTime, creep);

                default:
                    return null;
            }
        }

        /// <summary>
        /// One static instance shared by every effect and subclass.
        /// </summary>
        protected static Random Random = new Random();
    }
}
