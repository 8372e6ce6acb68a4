using Microsoft.Xna.Framework;

namespace Callavio.AI.Entities.Managers
{
    /// <summary>
    /// A manager of one part of the engine. It registers itself as a service under its own type,
    /// so others can find it, and as a component of the game, so the game initialises and updates
    /// it.
    /// </summary>
    public abstract class GlobalManager : LogicalEntity
    {
        protected GlobalManager(string name, bool enabled, Game game)
            : base(name, game)
        {
            Enabled = enabled;
            game.Services.AddService(GetType(), this);
            game.Components.Add(this);
        }
    }
}
