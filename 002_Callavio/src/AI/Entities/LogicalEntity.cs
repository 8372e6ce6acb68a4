using Microsoft.Xna.Framework;

namespace Callavio.AI.Entities
{
    /// <summary>
    /// An entity with no physical presence in the world: managers, squads, triggers and particle
    /// systems.
    /// </summary>
    public abstract class LogicalEntity : Entity
    {
        protected LogicalEntity(string name, Game game)
            : base(name, game)
        {
        }

        /// <summary>
        /// Belongs to the engine's current game and is named after its type.
        /// </summary>
        protected LogicalEntity()
            : base(GameManager.Game)
        {
        }
    }
}
