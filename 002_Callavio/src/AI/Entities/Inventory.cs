using Microsoft.Xna.Framework;

namespace Callavio.AI.Entities
{
    /// <summary>
    /// What a character carries. The owner is fixed when the inventory is created.
    /// </summary>
    public class Inventory
    {
        private Character owner;

        public Inventory(Character owner, Game game)
        {
            this.owner = owner;
        }
    }
}
