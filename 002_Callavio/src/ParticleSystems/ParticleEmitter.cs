using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.ParticleSystems
{
    /// <summary>
    /// Defines the base class for all particle emitters.
    /// </summary>
    public abstract class ParticleEmitter
    {
        /// <summary>
        /// Each span field is the maximum minus the minimum of its pair, and is recomputed by every
        /// setter of that pair, so the two ends can be set in either order.
        /// </summary>
        private float minimumSpeed, maximumSpeed, speedSpan;
        private float minimumAcceleration, maximumAcceleration, accelerationSpan;
        private float deathSpan;
        private float minimumDeathAge, maximumDeathAge;
        private Color minimumColorValue, maximumColorValue, colorSpan;
        private float minimumSize, maximumSize, sizeSpan;
        private Vector3 centrePosition;

        /// <summary>
        /// Abstract generator, for generating a life time for the particle.
        /// </summary>
        /// <returns></returns>
        protected abstract float GenerateDeathAge();

        /// <summary>
        /// Abstract generator, for generating an initialized colour value for the particle.
        /// </summary>
        /// <returns></returns>
        protected abstract Color GenerateInitialColor();

        /// <summary>
        /// Abstract generator, for generating an initialized size for the particle.
        /// </summary>
        /// <returns></returns>
        protected abstract float GenerateInitialSize();

        /// <summary>
        /// Abstract generator, for generating an initialized acceleration value for the particle.
        /// </summary>
        /// <returns></returns>
        protected abstract Vector3 GenerateInitialAcceleration();

        /// <summary>
        /// Abstract generator, for generating an initialized velocity for the particle.
        /// </summary>
        /// <returns></returns>
        protected abstract Vector3 GenerateInitialVelocity();

        /// <summary>
        /// Abstract generator, for generating an initialized position in 3d space for the particle.
        /// </summary>
        /// <returns></returns>
        protected abstract Vector3 GenerateInitialPosition();

        /// <summary>
        /// Controls the minimum speed that a particle can have.
        /// </summary>
        public float MinimumSpeed
        {
            // Setting only one end still updates SpeedSpan. For example, minimum 2 and maximum 5
            // give a span of 3.
            get { return minimumSpeed; }
            set { minimumSpeed = value; SetSpeedSpan(); }
        }

        /// <summary>
        /// Controls the maximum speed that a partcile can have.
        /// </summary>
        public float MaximumSpeed
        {
            get { return maximumSpeed; }
            set { maximumSpeed = value; SetSpeedSpan(); }
        }

        /// <summary>
        /// Sets how wide the range of speed values for the particles is.
        /// </summary>
        private void SetSpeedSpan()
        {
            // This goes negative if the maximum is set below the minimum. Nothing here rejects
            // that.
            speedSpan = maximumSpeed - minimumSpeed;
        }

        /// <summary>
        /// Represents how wide the range of speeds is between the minimum and maximum.
        /// </summary>
        public float SpeedSpan
        {
            get { return speedSpan; }
        }

        /// <summary>
        /// Controls the minimum acceleration that a particle can have.
        /// </summary>
        public float MinimumAcceleration
        {
            get { return minimumAcceleration; }
            set { minimumAcceleration = value; SetAccelerationSpan(); }
        }

        /// <summary>
        /// Controls the maximum acceleration that a particle can have.
        /// </summary>
        public float MaximumAcceleration
        {
            get { return maximumAcceleration; }
            set { maximumAcceleration = value; SetAccelerationSpan(); }
        }

        /// <summary>
        /// Sets how wide the range of acceleration values for the particles is.
        /// </summary>
        private void SetAccelerationSpan()
        {
            accelerationSpan = maximumAcceleration - minimumAcceleration;
        }

        /// <summary>
        /// Represents how wide the range of accelerations is between the minimum and maximum.
        /// </summary>
        public float AccelerationSpan
        {
            get { return accelerationSpan; }
        }

        /// <summary>
        /// Represent how wide the range of life spans is between a particles minimum and maximum.
        /// </summary>
        public float DeathSpan
        {
            get { return deathSpan; }
        }

        public float MinimumDeathAge
        {
            get { return minimumDeathAge; }
            set { minimumDeathAge = value; SetDeathSpan(); }
        }

        private void SetDeathSpan()
        {
            // Same rule as the other spans. A minimum age of 1 and a maximum of 4 give a DeathSpan
            // of 3.
            deathSpan = maximumDeathAge - minimumDeathAge;
        }

        public float MaximumDeathAge
        {
            get { return maximumDeathAge; }
            set { maximumDeathAge = value; SetDeathSpan(); }
        }

        /// <summary>
        /// This takes the difference of each colour component as a Vector4 and packs it back into a
        /// Color. Color cannot hold negative components, so a span channel cannot go below zero.
        /// </summary>
        private void SetColorSpan()
        {
            colorSpan = new Color(maximumColorValue.ToVector4() - minimumColorValue.ToVector4());
        }
        public Color MinimumColorValue
        {
            get { return minimumColorValue; }
            set { minimumColorValue = value; SetColorSpan(); }
        }
        public Color MaximumColorValue
        {
            get { return maximumColorValue; }
            set { maximumColorValue = value; SetColorSpan(); }
        }
        public Color ColorSpan
        {
            get { return colorSpan; }
        }

        public float MinimumSize
        {
            get { return minimumSize; }
            set { minimumSize = value; SetSizeSpan(); }
        }
        private void SetSizeSpan()
        {
            sizeSpan = maximumSize - minimumSize;
        }

        public float MaximumSize
        {
            get { return maximumSize; }
            set { maximumSize = value; SetSizeSpan(); }
        }

        public float SizeSpan
        {
            get { return sizeSpan; }
        }

        /// <summary>
        /// Each generator runs exactly once per particle, in this fixed order, and the results go
        /// straight to the Particle constructor.
        /// </summary>
        public Particle GenerateNewParticle()
        {
            Vector3 position = GenerateInitialPosition();
            Vector3 velocity = GenerateInitialVelocity();
            Vector3 acceleration = GenerateInitialAcceleration();
            float size = GenerateInitialSize();
            float deathAge = GenerateDeathAge();
            Color color = GenerateInitialColor();
            return new Particle(position, velocity, acceleration, size, deathAge, color);
        }

        public Vector3 CentrePosition
        {
            get { return centrePosition; }
            set { centrePosition = value; }
        }

        // Constructors

        protected ParticleEmitter(Vector3 centrePosition)
        {
            this.centrePosition = centrePosition;
        }

        /// <summary>
        /// An emitter built without a centre sits at the world origin.
        /// </summary>
        protected ParticleEmitter() : this(Vector3.Zero) { }
    }
}
