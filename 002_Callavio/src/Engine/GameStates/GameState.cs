using Microsoft.Xna.Framework;

namespace Callavio.Engine.GameStates
{
    /// <summary>
    /// One state of the game, such as the menu or play, that updates and draws its part of the
    /// world.
    /// </summary>
    public abstract class GameState
    {
        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }
}
