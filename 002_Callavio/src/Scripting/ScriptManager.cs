/*
 * A global manager for scripts; it starts disabled and adds no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Callavio.AI.Entities.Managers;

namespace Callavio.Scripting
{
    public class ScriptManager : GlobalManager
    {
        public ScriptManager(string name, Game game)
            : base(name, false, game)
        {
        }
    }
}
