using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.Engine.Plugins
{
    /// <summary>
    /// Counts the frames drawn in each second of real time and shows the count.
    /// </summary>
    public class FpsCounter : DrawableGameComponent
    {
        private static int fps;
        private int frames;
        private TimeSpan elapsed = TimeSpan.Zero;

        public FpsCounter(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// The frames drawn in the last whole second.
        /// </summary>
        public static int Fps
        {
            get { return fps; }
        }

        public override void Draw(GameTime gameTime)
        {
            frames++;
            elapsed += gameTime.ElapsedRealTime;
            if (elapsed >= TimeSpan.FromSeconds(1))
            {
                fps = frames;
                frames = 0;
                elapsed -= TimeSpan.FromSeconds(1);
            }

            string text = "FPS: " + fps;
            Vector2 size = GraphicsHelper.DefaultFont.MeasureString(text);
            GraphicsHelper.DrawText(text, new Vector2(GraphicsHelper.GraphicsDevice.Viewport.Width - size.X - 10, 10), Color.Yellow);
            base.Draw(gameTime);
        }
    }
}
