/*
 * Checks the spring equation's step increment, two filter kernels, Quad corner geometry, the
 * set-once behaviour of WeaponProperties, and how PointEmitter derives spans from its minimum and
 * maximum settings and draws particle values within them. Each expected value is worked in a
 * comment or follows from the settings just before it.
 */
using Callavio.Maths.Filters;
using Callavio.ParticleSystems;
using Callavio.ParticleSystems.Emitters;
using Callavio.Physics;
using Callavio.Rendering;
using Callavio.Weapons;
using Microsoft.Xna.Framework;
using Xunit;

namespace Callavio.Tests
{
    public class PhysicsAndDataTests
    {
        [Fact]
        public void SpringOdeGivesTheIncrementOverTheStepAtTheScaledIntermediateState()
        {
            // m = 1, c = 0, k = 4, x = 1, v = 0, dt = 0.1: dv = -0.1 * 4 * 1 = -0.4, dx = 0.1 * 0 = 0.
            double[] start = new SpringOde(1, 0, 4, 1).GetRightHandSide(0, new double[] { 0, 1 }, new double[] { 0, 0 }, 0.1, 0);
            // Index 0 of the state and of the result is velocity, index 1 is position; the result
            // is the change over dt, -dt (c v + k x) / m and dt v, taken at state + scale *
            // increment.
            Assert.Equal(-0.4, start[0], 10);
            Assert.Equal(0, start[1], 10);

            // Scale 0.5 with trial increment (2, -0.5): v = 1, x = 0.75; m = 2, c = 3, k = 4:
            // dv = -0.1 * (3 * 1 + 4 * 0.75) / 2 = -0.3, dx = 0.1 * 1 = 0.1.
            double[] stage = new SpringOde(2, 3, 4, 1).GetRightHandSide(0, new double[] { 0, 1 }, new double[] { 2, -0.5 }, 0.1, 0.5);
            Assert.Equal(-0.3, stage[0], 10);
            Assert.Equal(0.1, stage[1], 10);
        }

        [Fact]
        public void BoxFilterWeighsOneOverTwoRadiusUpToAndOnTheRadiusAndZeroPast()
        {
            BoxFilter filter = new BoxFilter(2);
            // 1 / (2 * 2) = 0.25 inside the radius, including exactly at -2.
            Assert.Equal(0.25f, filter.Evaluate(1));
            Assert.Equal(0.25f, filter.Evaluate(-2));
            Assert.Equal(0f, filter.Evaluate(2.5f));
            Assert.Equal(0f, filter.Evaluate(-2.5f));
            filter.Radius = 4;
            // Evaluate uses the Radius set afterwards: 1 / (2 * 4) = 0.125.
            Assert.Equal(0.125f, filter.Evaluate(3));
        }

        [Fact]
        public void GaussianFilterIsTheStandardNormalDensity()
        {
            GaussianFilter filter = new GaussianFilter();
            // 1 / sqrt(2 pi) = 0.3989 at 0, and e^-0.5 times that is 0.2420 on either side.
            Assert.Equal(0.3989f, filter.Evaluate(0), 4);
            Assert.Equal(0.2420f, filter.Evaluate(1), 4);
            Assert.Equal(0.2420f, filter.Evaluate(-1), 4);
        }

        [Fact]
        public void QuadCornersSurroundTheOriginFacingTheNormal()
        {
            // Left = (0,0,1) x (0,1,0) = (-1,0,0); upper centre = (1,3,3); half width 2.
            Quad quad = new Quad(new Vector3(1, 2, 3), Vector3.UnitZ, Vector3.UnitY, 4, 2);
            Assert.Equal(new Vector3(-1, 0, 0), quad.Left);
            // The upper centre is origin + up * height / 2 = (1,3,3); the upper corners add Left
            // times width / 2 = 2 either way, and the lower corners sit at y = 2 - 1 = 1. All
            // values are exact, so plain equality holds.
            Assert.Equal(new Vector3(-1, 3, 3), quad.UpperLeft);
            Assert.Equal(new Vector3(3, 3, 3), quad.UpperRight);
            Assert.Equal(new Vector3(-1, 1, 3), quad.LowerLeft);
            Assert.Equal(new Vector3(3, 1, 3), quad.LowerRight);
        }

        [Fact]
        public void WeaponPropertiesIgnoreASecondSetEvenOnACopy()
        {
            WeaponProperties properties = new WeaponProperties();
            properties.RateOfFire = 5;
            properties.RateOfFire = 10;
            properties.Name = "Cannon";
            properties.Name = "Pea shooter";
            properties.BarrelLength = 2;
            properties.BarrelLength = 3;
            WeaponProperties copy = properties;
            copy.RateOfFire = 9;
            // Only the first value of each property sticks, and setting 9 on copy changes neither
            // properties nor copy.
            Assert.Equal(5, properties.RateOfFire);
            Assert.Equal("Cannon", properties.Name);
            Assert.Equal(2, properties.BarrelLength);
            Assert.Equal(5, copy.RateOfFire);
        }

        [Fact]
        public void ParticleEmitterSpansFollowBothEndsInEitherOrder()
        {
            PointEmitter emitter = new PointEmitter();
            emitter.MaximumSpeed = 5;
            emitter.MinimumSpeed = 2;
            emitter.MinimumDeathAge = 1;
            emitter.MaximumDeathAge = 4;
            emitter.MaximumSize = 7;
            emitter.MinimumSize = 1;
            emitter.MinimumAcceleration = -1;
            emitter.MaximumAcceleration = 1;
            emitter.MaximumColorValue = new Color(150, 100, 200, 255);
            emitter.MinimumColorValue = new Color(50, 100, 0, 255);
            // Each span is maximum minus minimum whichever end was set first: 5 - 2, 4 - 1, 7 - 1
            // and 1 - (-1).
            Assert.Equal(3, emitter.SpeedSpan);
            Assert.Equal(3, emitter.DeathSpan);
            Assert.Equal(6, emitter.SizeSpan);
            Assert.Equal(2, emitter.AccelerationSpan);
            Color span = emitter.ColorSpan;
            // The colour span is taken per channel: 150 - 50, 100 - 100, 200 - 0 and 255 - 255.
            Assert.Equal(new byte[] { 100, 0, 200, 0 }, new[] { span.R, span.G, span.B, span.A });
        }

        [Fact]
        public void PointEmitterDrawsEachValueWithinItsSpan()
        {
            PointEmitter emitter = new PointEmitter(new Vector3(1, 2, 3));
            emitter.MinimumSpeed = 2;
            emitter.MaximumSpeed = 5;
            emitter.MinimumAcceleration = 1;
            emitter.MaximumAcceleration = 2;
            emitter.MinimumDeathAge = 1000;
            emitter.MaximumDeathAge = 4000;
            emitter.MinimumSize = 1;
            emitter.MaximumSize = 3;
            emitter.MinimumColorValue = new Color(50, 100, 0, 255);
            emitter.MaximumColorValue = new Color(150, 100, 200, 255);
            // 200 draws give many chances for a value to land outside a bound.
            for (int i = 0; i < 200; i++)
            {
                Particle particle = emitter.GenerateNewParticle();
                Assert.Equal(new Vector3(1, 2, 3), particle.Position);
                // The upper bounds sit just under the maxima, so a value equal to the maximum
                // would fail.
                Assert.InRange(particle.DeathAge, 1000, 3999.999f);
                Assert.InRange(particle.Size, 1, 2.99999f);
                // Velocity within +-SpeedSpan (3), acceleration within +-AccelerationSpan (1).
                foreach (float v in new[] { particle.Velocity.X, particle.Velocity.Y, particle.Velocity.Z })
                {
                    Assert.InRange(v, -3, 3);
                }
                foreach (float a in new[] { particle.Acceleration.X, particle.Acceleration.Y, particle.Acceleration.Z })
                {
                    Assert.InRange(a, -1, 1);
                }
                // Each channel stays between its minimum and maximum; green and alpha have a zero
                // span and stay fixed.
                Assert.InRange(particle.Color.R, (byte)50, (byte)150);
                Assert.Equal(100, particle.Color.G);
                Assert.InRange(particle.Color.B, (byte)0, (byte)200);
                Assert.Equal(255, particle.Color.A);
            }
        }
    }
}
