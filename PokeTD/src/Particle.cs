/*
 * One particle's position, velocity, color, lifetime and start delay.
 */
using Microsoft.Xna.Framework;

namespace PokeTD
{
    public struct Particle
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public Color Color;
        public float Lifetime;
        public float Delay;
    }
}
