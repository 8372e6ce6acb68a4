/*
 * Named list types for agents and squads; they add nothing to List.
 */
using System.Collections.Generic;

namespace Callavio.AI
{
    public class AgentCollection : List<Agent>
    {
    }

    public class SquadCollection : List<Squad>
    {
    }
}
