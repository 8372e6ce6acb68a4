using System;
using System.Collections.Generic;
using Callavio.Rendering;
using Microsoft.Xna.Framework;
using Callavio.Physics;
using Callavio.AI.Entities;
using Callavio.Engine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Diagnostics;


namespace Callavio.ParticleSystems
{
    public class ParticleSystem : LogicalEntity, IDrawable
    {
        ParticleQuadList quads;
		List<Particle> livingParticles;
        public List<Particle> LivingParticles
        {
            get { return livingParticles; }
        }
        Texture2D texture;
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

		int maxParticles;
		public int MaxParticles
        {
            get { return maxParticles; }
            set
            {
                maxParticles = value;
                // List<T> throws if Capacity is set below Count, so the particles and quads past
                // the new maximum are dropped first.
                if (livingParticles.Count > maxParticles)
                    livingParticles.RemoveRange(maxParticles, livingParticles.Count - maxParticles);
                if (quads.Count > maxParticles)
                    quads.RemoveRange(maxParticles, quads.Count - maxParticles);
                livingParticles.Capacity = maxParticles;
                quads.Capacity = maxParticles;
            }
        }
		ParticleEmitter emitter;
		float particleEmissionRate;
		int emissionRateMilliHertz;
		// Particles due from earlier frames, less than one.
		float particlesDue;

        public override void Initialize()
        {
            base.Initialize();
        }
        public ParticleEmitter Emitter
        {
            get { return emitter; }
        }

        public float ParticleEmissionRate
        {
            get { return particleEmissionRate; }
            set 
            {
                // Only checked in debug builds.
                Debug.Assert(value >= 0);
                particleEmissionRate = value;
                // Stores the rate of particles per second in milliHertz, truncated; e.g. a rate of
                // 4 gives 4000, and 0 gives 0.
                emissionRateMilliHertz = (int)(1000f*value);
            }        
        }

		public override void Update(GameTime gameTime)
		{
			// Elapsed real time in milliseconds, so gravity, acceleration, velocity and age all
			// advance per millisecond of wall-clock time.
			float elapsedMillis = (float)gameTime.ElapsedRealTime.TotalMilliseconds;

			// update the state of all the living particles, remove expired particles
			for (int i = 0; i < livingParticles.Count; i++)
			{
                // Expiry is checked before aging, so a particle that passes its DeathAge this
                // frame is still moved and drawn, and is removed next frame.
                if (livingParticles[i].Age > livingParticles[i].DeathAge)
                {
                    livingParticles.Remove(livingParticles[i]);
                    i--; // step back so the particle that moved into this slot is not skipped
                    continue;
                }
                // The order of the steps below matters: velocity uses the particle's own
                // acceleration plus gravity, then position uses the new velocity.
                Particle particle = livingParticles[i];                  
				// update particle's age
                particle.Age = particle.Age + elapsedMillis;
                // update velocity from acceleration and gravity
                particle.Velocity = particle.Velocity + elapsedMillis*(particle.Acceleration + PhysicsManager.GlobalGravity);
                // update position from velocity
                particle.Position = particle.Position + elapsedMillis * particle.Velocity;

                //update the stored particle in the list
                livingParticles[i] = particle;
                
			}

			// kick out new particles
            particlesDue += elapsedMillis * emissionRateMilliHertz / 1000000f;
            int wholeParticlesDue = (int)particlesDue;
            particlesDue -= wholeParticlesDue;
            int particlesToEmit = Math.Min(maxParticles - livingParticles.Count, wholeParticlesDue);
            Debug.Assert(particlesToEmit >= 0);
			// The count emitted is the smaller of the free slots and the whole particles due at
			// the emission rate over this frame and the fractions left from earlier ones; e.g.
			// max 100, 30 living, rate 1000 over 20 ms emits 20. Particles due with no free slot
			// are dropped.
			for (int i = 0; i < particlesToEmit; i++)
            {
                livingParticles.Add(emitter.GenerateNewParticle());
            }

            // The quads are rebuilt every frame from the living particles, including ones emitted
            // this frame.
            quads.RemoveRange(0, quads.Count);

			// add quads to rendering list
			for (int i = 0; i < livingParticles.Count; i++)
			{
                Particle particle = livingParticles[i];
                
                // Faces each quad toward the active camera.
                Vector3 norm = GraphicsHelper.ActiveCamera.Position - particle.Position;
                norm.Normalize();
				quads.Add(new Quad(particle.Position, norm, Vector3.Up, particle.Size, particle.Size));
			}

			base.Update(gameTime);
        }

        public void LoadGraphicsContent(bool loadAllContent)
		{
			quads.LoadGraphicsContent(loadAllContent);
		}
        public ParticleSystem(int maxParticles, ParticleEmitter emitter)
        {
            this.maxParticles = maxParticles;
            livingParticles = new List<Particle>(maxParticles);
            quads = new ParticleQuadList(maxParticles, this);
            this.emitter = emitter;

        }

        #region IDrawable Members

        public void Draw(GameTime gameTime)
        {
            quads.Draw(gameTime);
        }


        int drawOrder;
        public int DrawOrder
        {
            get { return drawOrder; }
            set 
            { 
                drawOrder = value;
                // Raised on every set, even when the value is unchanged.
                if (DrawOrderChanged != null)
                {
                    DrawOrderChanged(this, EventArgs.Empty); 
                }
            }
        }


        public event EventHandler DrawOrderChanged;
        
        bool visible;
        public bool Visible
        {
            get { return visible; }
            set 
            { 
                visible = value;
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler VisibleChanged;

        #endregion
    }
}
