using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Callavio.AI.Entities;

namespace Callavio.Engine
{
    /// <summary>
    /// The engine's graphics device, sprite batch and font, and drawing through the active camera.
    /// </summary>
    public static class GraphicsHelper
    {
        private static GraphicsDevice graphicsDevice;
        private static SpriteBatch spriteBatch;
        private static SpriteFont defaultFont;
        private static bool drawModels = true;

        public static GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
            set { graphicsDevice = value; }
        }

        public static SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
            set { spriteBatch = value; }
        }

        public static SpriteFont DefaultFont
        {
            get { return defaultFont; }
            set { defaultFont = value; }
        }

        /// <summary>
        /// Models are drawn only while this is on; the console turns it off while it shows.
        /// </summary>
        public static bool DrawModels
        {
            get { return drawModels; }
            set { drawModels = value; }
        }

        /// <summary>
        /// The camera the world is drawn through, which is the engine's camera.
        /// </summary>
        public static Camera ActiveCamera
        {
            get { return GameManager.Camera; }
        }

        /// <summary>
        /// Draws each mesh of the model whose bounds the active camera can see.
        /// </summary>
        public static void DrawClippedModel(Model model)
        {
            if (!drawModels)
            {
                return;
            }

            foreach (ModelMesh mesh in model.Meshes)
            {
                if (ActiveCamera.Frustrum.Intersects(mesh.BoundingSphere))
                {
                    mesh.Draw();
                }
            }
        }

        public static void DrawClippedModel(List<PhysicalEntity> entities)
        {
            foreach (PhysicalEntity entity in entities)
            {
                DrawClippedModel(entity.Model);
            }
        }

        public static void DrawText(string text, Vector2 position, Color color)
        {
            spriteBatch.Begin();
            spriteBatch.DrawString(defaultFont, text, position, color);
            spriteBatch.End();
        }

        public static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        public static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
