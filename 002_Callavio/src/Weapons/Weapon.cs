using Microsoft.Xna.Framework;
using Callavio.AI.Entities;

namespace Callavio.Weapons
{
    /// <summary>
    /// The base of every weapon.
    /// </summary>
    public abstract class Weapon : PhysicalEntity
    {
        protected Weapon(string name, Game game)
            : base(name, game)
        {
        }
    }
}
