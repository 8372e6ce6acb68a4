/*
 * Generates randomized starting values for particles spawned from a single point. Each override
 * draws from one static Random shared by every PointEmitter. Death age, size and each colour
 * channel fall between a minimum and that minimum plus a span. Velocity and acceleration are
 * spread evenly on both sides of zero, and every particle starts at CentrePosition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.ParticleSystems.Emitters
{
    public class PointEmitter : ParticleEmitter
    {
        /// <summary>
        /// Static, so all PointEmitter instances draw from one shared random sequence rather than
        /// each holding its own.
        /// </summary>
        private static Random r = new Random();

        public PointEmitter(Vector3 position) : base(position) { }
        public PointEmitter() : this(Vector3.Zero) { }

        protected override float GenerateDeathAge()
        {
            // Uniform in [MinimumDeathAge, MinimumDeathAge + DeathSpan); for example, a span of 2,
            // a minimum of 1 and a draw of 0.25 give 1.5.
            return (float)r.NextDouble() * DeathSpan + MinimumDeathAge;
        }
        protected override Color GenerateInitialColor()
        {
            float red = (float)r.NextDouble();
            float green = (float)r.NextDouble();
            float blue = (float)r.NextDouble();
            float alpha = (float)r.NextDouble();
            Vector4 color = new Vector4(red, green, blue, alpha);
            // Multiplying and adding component by component puts each channel in [minimum, minimum
            // + span) independently of the others.
            color = color * ColorSpan.ToVector4();
            color = color + MinimumColorValue.ToVector4();
            return new Color(color);
        }
        protected override float GenerateInitialSize()
        {
            return (float)r.NextDouble() * SizeSpan + MinimumSize;
        }
        protected override Vector3 GenerateInitialAcceleration()
        {
            float spread = AccelerationSpan * 2;
            // A draw minus 0.5 lies in [-0.5, 0.5), and scaling by twice the span gives [-span,
            // span) on each axis; a draw of 0.75 with span 3 gives 1.5. The bounds are per axis,
            // so the vector's length can reach about span × √3.
            float xAcceleration = ((float)r.NextDouble() - 0.5f) * spread;
            float yAcceleration = ((float)r.NextDouble() - 0.5f) * spread;
            float zAcceleration = ((float)r.NextDouble() - 0.5f) * spread;
            return new Vector3(xAcceleration, yAcceleration, zAcceleration);
        }
        protected override Vector3 GenerateInitialVelocity()
        {
            float spread = SpeedSpan * 2;
            float xVelocity = ((float)r.NextDouble() - 0.5f) * spread;
            float yVelocity = ((float)r.NextDouble() - 0.5f) * spread;
            float zVelocity = ((float)r.NextDouble() - 0.5f) * spread;
            return new Vector3(xVelocity, yVelocity, zVelocity);
        }
        protected override Vector3 GenerateInitialPosition()
        {
            // Every particle spawns exactly at the emitter centre, with no offset.
            return CentrePosition;
        }
    }
}
