/*
 * Holds the quads a particle system shows and draws them in one call through a BasicEffect,
 * textured with the owner's texture and seen through the active camera. LoadGraphicsContent must
 * have run with loadAllContent true before Draw, because it creates the effect. The vertex array
 * is kept between frames and only grows.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Callavio.Engine;
using Callavio.Rendering;

namespace Callavio.ParticleSystems
{
    /// <summary>
    /// The camera-facing quads of a particle system, drawn as two textured triangles each.
    /// </summary>
    public class ParticleQuadList : List<Quad>
    {
        private ParticleSystem owner;
        private BasicEffect effect;
        private VertexPositionTexture[] vertices = new VertexPositionTexture[0];

        public ParticleQuadList(int capacity, ParticleSystem owner)
            : base(capacity)
        {
            this.owner = owner;
        }

        public void LoadGraphicsContent(bool loadAllContent)
        {
            if (loadAllContent)
            {
                effect = new BasicEffect(GraphicsHelper.GraphicsDevice, null);
            }
        }

        public void Draw(GameTime gameTime)
        {
            if (Count == 0)
            {
                return;
            }

            // Grown to Capacity rather than Count, and capacity is never below count, so every
            // quad fits; e.g. 10 quads with capacity 16 give 96 vertices.
            if (vertices.Length < Count * 6)
            {
                vertices = new VertexPositionTexture[Capacity * 6];
            }

            for (int i = 0; i < Count; i++)
            {
                Quad quad = this[i];
                // Each quad becomes two triangles, upper-left, upper-right, lower-left and
                // lower-left, upper-right, lower-right, with texture coordinates from (0,0) at the
                // top left to (1,1) at the bottom right.
                vertices[i * 6] = new VertexPositionTexture(quad.UpperLeft, new Vector2(0, 0));
                vertices[i * 6 + 1] = new VertexPositionTexture(quad.UpperRight, new Vector2(1, 0));
                vertices[i * 6 + 2] = new VertexPositionTexture(quad.LowerLeft, new Vector2(0, 1));
                vertices[i * 6 + 3] = new VertexPositionTexture(quad.LowerLeft, new Vector2(0, 1));
                vertices[i * 6 + 4] = new VertexPositionTexture(quad.UpperRight, new Vector2(1, 0));
                vertices[i * 6 + 5] = new VertexPositionTexture(quad.LowerRight, new Vector2(1, 1));
            }

            // Identity means the quad corners are drawn as world coordinates.
            effect.World = Matrix.Identity;
            effect.View = GraphicsHelper.ActiveCamera.View;
            effect.Projection = GraphicsHelper.ActiveCamera.Projection;
            effect.Texture = owner.Texture;
            effect.TextureEnabled = true;

            effect.Begin();
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Begin();
                // Count * 2 triangles use only the first Count * 6 vertices, so leftovers from a
                // larger earlier frame are not drawn.
                GraphicsHelper.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, Count * 2);
                pass.End();
            }
            effect.End();
        }
    }
}
