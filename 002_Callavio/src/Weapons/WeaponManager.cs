/*
 * A global manager for weapons; it starts disabled and adds no behaviour of its own.
 */
using Microsoft.Xna.Framework;
using Callavio.AI.Entities.Managers;

namespace Callavio.Weapons
{
    public class WeaponManager : GlobalManager
    {
        public WeaponManager(string name, Game game)
            : base(name, false, game)
        {
        }
    }
}
