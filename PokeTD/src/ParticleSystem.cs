/*
 * Keeps a list of single-pixel particles, each with a position, a velocity in pixels per second, a
 * colour, a lifetime and a start delay. AddTexture turns every pixel of an image region into a
 * particle flying outward from the region's middle. Update counts down delays, moves and ages the
 * particles and drops the expired ones. Draw paints each particle as a tinted 1x1 white texture.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PokeTD
{
    public class ParticleSystem
    {
        private List<Particle> Particles;
        private Random Random = new Random();

        private Texture2D PixelTexture;

        public ParticleSystem()
        {
            Particles = new List<Particle>();
        }

        public void AddParticle(Particle p)
        {
            Particles.Add(p);
        }

        // Alle Farbwerte aus einem Bild einlesen und in Partikel umwandeln.
        public void AddTexture(Texture2D t, Vector2 pos, float lifetime, float delay, int speed, Rectangle rect)
        {
            // Reads the whole texture, and rect must lie inside it, since pixels are indexed as y
            // * t.Width + x.
            Color[] data = new Color[t.Width * t.Height];
            t.GetData(data);
            int w = rect.Width, h = rect.Height;

            for (int y = rect.Y; y < rect.Y + rect.Height; y++)
            {
                for (int x = rect.X; x < rect.X + rect.Width; x++)
                {
                    // Pixels left of the region's middle get an X velocity from -speed..-1, the
                    // rest 0..speed-1, and likewise for Y, so the image bursts outward; with width
                    // 32, x = 10 moves left. Each lifetime is a random value from 0 up to twice
                    // the given one.
                    if (rect.Contains(x, y))
                        AddParticle(pos, new Vector2(Random.Next((x < rect.X + w / 2) ? -speed : 0, (x < rect.X + w / 2) ? 0 : speed), Random.Next((y < rect.Y + h / 2) ? -speed : 0, (y < rect.Y + h / 2) ? 0 : speed)), data[y * t.Width + x], (float)(lifetime * (Random.NextDouble() * 2)), delay);
                }
            }
        }

        public void AddTexture(Texture2D t, Vector2 pos, float lifetime, float delay, int speed = 25)
        {
            AddTexture(t, pos, lifetime, delay, speed, new Rectangle(0, 0, t.Width, t.Height));
        }


        public void AddParticle(Vector2 pos, Vector2 vel, Color c, float time, float delay = 0f)
        {
            Particle p = new Particle();
            p.Position = pos;
            p.Velocity = vel;
            p.Color = c;
            p.Lifetime = time;
            p.Delay = delay;
            AddParticle(p);
        }

        public void Update(GameTime gameTime)
        {
            for (int i = 0; i < Particles.Count; i++)
            {
                Particle p = Particles[i];
                if (p.Delay > 0)
                {
                    // Delay counts down in milliseconds while Lifetime counts down in seconds; a
                    // waiting particle neither moves nor ages.
                    p.Delay -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                    Particles[i] = p;
                    continue;
                }

                p.Lifetime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                p.Position += p.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (p.Lifetime <= 0)
                {
                    Particles.RemoveAt(i);
                    // Stepping back keeps the element that shifted into slot i from being skipped.
                    i--;
                    continue;
                }

                Particles[i] = p;
            }
        }



        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (PixelTexture == null)
            {
                PixelTexture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
                PixelTexture.SetData(new Color[] { Color.White });
            }

            foreach (Particle p in Particles)
            {
                spriteBatch.Draw(PixelTexture, new Rectangle((int)p.Position.X, (int)p.Position.Y, 1, 1), p.Color);
            }
        }
    }
}
