// Stand-in for the XNA Framework's BasicEffect and vertex types, which no package registry serves
// for this platform (net48 on Mono). The effect keeps its matrices and texture and lets callers
// walk its technique's passes. 3D drawing is accepted and not rasterised: the renderer is not
// rebuilt.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public class EffectPool
    {
    }

    public class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }

    public class EffectTechnique
    {
        private readonly ReadOnlyCollection<EffectPass> passes = new ReadOnlyCollection<EffectPass>(new[] { new EffectPass() });

        internal EffectTechnique()
        {
        }

        public ReadOnlyCollection<EffectPass> Passes
        {
            get { return passes; }
        }
    }

    public class BasicEffect
    {
        private readonly EffectTechnique technique = new EffectTechnique();

        public BasicEffect(GraphicsDevice device, EffectPool effectPool)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            World = Matrix.Identity;
            View = Matrix.Identity;
            Projection = Matrix.Identity;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }

        public EffectTechnique CurrentTechnique
        {
            get { return technique; }
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
