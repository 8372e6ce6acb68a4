using Microsoft.Xna.Framework;
using Callavio.Engine;

namespace Callavio.HUD
{
    /// <summary>
    /// Shows the player's name and health at the foot of the screen, except while the console
    /// is showing, whose input line would print over it.
    /// </summary>
    public class HeadsUpDisplayComponent : DrawableGameComponent
    {
        public HeadsUpDisplayComponent()
            : base(GameManager.Game)
        {
        }

        public override void Draw(GameTime gameTime)
        {
            if (Console.StandardConsole.ConsoleShowing)
            {
                return;
            }
            string text = Properties.Settings.Default.PlayerName + "  Health: " + GameManager.PlayerManager.Player.Health;
            float y = GraphicsHelper.GraphicsDevice.Viewport.Height - GraphicsHelper.DefaultFont.LineSpacing - 10;
            GraphicsHelper.DrawText(text, new Vector2(10, y), Color.White);
            base.Draw(gameTime);
        }
    }
}
