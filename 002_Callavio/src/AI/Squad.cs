/*
 * A Squad is a LogicalEntity that groups a leader agent, a collection of member agents and a
 * collection of nested sub-squads, tagged with a TeamType. Both collections are created with the
 * squad and exposed only through getters, so callers add to them rather than replace them.
 * AddAgent adds to the same collection that Agents returns. Leader is set independently of Agents.
 */
using Microsoft.Xna.Framework;
using Callavio.AI.Entities;

namespace Callavio.AI
{
    public class Squad : LogicalEntity
    {
        private Agent leader = null;

        public Agent Leader
        {
            get { return leader; }
            set { leader = value; }
        }

        /// <summary>
        /// The parameterless form passes an empty name and a null game to the base entity.
        /// </summary>
        public Squad()
            : this("", null)
        { }

        public SquadCollection SubTeams
        {
            get { return subTeams; }
        }

        public AgentCollection Agents
        {
            get { return agents; }
        }

        public void AddAgent(Agent agent)
        {
            agents.Add(agent);
        }

        private SquadCollection subTeams = new SquadCollection();
        private AgentCollection agents = new AgentCollection();

        public Squad(string name, Game game) : base(name, game)
        { }

        private TeamType squadType;

        public TeamType SquadType
        {
            get { return squadType; }
            set { squadType = value; }
        }
    }
}
