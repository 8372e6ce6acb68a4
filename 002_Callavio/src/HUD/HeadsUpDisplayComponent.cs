using Microsoft.Xna.Framework;
using Callavio.Engine;

namespace Callavio.HUD
{
    /// <summary>
    /// Shows the player's name and health at the foot of the screen.
    /// </summary>
    public class HeadsUpDisplayComponent : DrawableGameComponent
    {
        public HeadsUpDisplayComponent()
            : base(GameManager.Game)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            string text = Properties.Settings.Default.PlayerName + "  Health: " + GameManager.PlayerManager.Player.Health;
            float y = GraphicsHelper.GraphicsDevice.Viewport.Height - GraphicsHelper.DefaultFont.LineSpacing - 10;
            GraphicsHelper.DrawText(text, new Vector2(10, y), Color.White);
            base.Draw(gameTime);
        }
    }
}
