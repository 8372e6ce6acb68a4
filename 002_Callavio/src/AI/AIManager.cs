using Microsoft.Xna.Framework;
using Callavio.AI.Entities.Managers;

namespace Callavio.AI
{
    /// <summary>
    /// Holds the game's agents; an Agent created for a game lists itself here.
    /// </summary>
    public class AIManager : GlobalManager
    {
        private AgentCollection agents = new AgentCollection();

        public AIManager(string name, Game game)
            : base(name, false, game)
        {
        }

        public AgentCollection Agents
        {
            get { return agents; }
        }
    }
}
