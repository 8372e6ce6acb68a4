using Microsoft.Xna.Framework;

namespace Callavio.ParticleSystems
{
    /// <summary>
    /// One particle: where it is, how it moves, its size and colour, and its age in milliseconds.
    /// </summary>
    public struct Particle
    {
        public Vector3 Position;
        public Vector3 Velocity;
        public Vector3 Acceleration;
        public float Size;
        public float DeathAge;
        public float Age;
        public Color Color;

        public Particle(Vector3 position, Vector3 velocity, Vector3 acceleration, float size, float deathAge, Color color)
        {
            Position = position;
            Velocity = velocity;
            Acceleration = acceleration;
            Size = size;
            DeathAge = deathAge;
            Age = 0;
            Color = color;
        }
    }
}
