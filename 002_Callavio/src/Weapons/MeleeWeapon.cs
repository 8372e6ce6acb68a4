/*
 * Abstract base for melee weapons that only forwards the name and game to Weapon.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Callavio.Weapons
{
    public abstract class MeleeWeapon : Weapon
    {
        public MeleeWeapon(string name, Game game)
            : base(name, game)
        { }
    }
}
