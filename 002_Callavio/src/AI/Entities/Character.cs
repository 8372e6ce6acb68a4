/*
 * Base for named game characters. The constructor gives each character its own Behaviour and
 * Inventory, both created before any subclass constructor body runs, and stores a movement speed
 * that subclasses and other code can read or replace.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Callavio.AI.States;

namespace Callavio.AI.Entities
{
    public abstract class Character : PhysicalEntity
    {
        protected Character(string name, Game game)
            : base(name,game)
        {
            behaviour = new Behaviour();
            behaviour.SetCharacterDisposition(this, float.MaxValue);
            inventory = new Inventory(this, game);
        }

        private Behaviour behaviour;
        private Inventory inventory;
        /// <summary>
        /// Default speed is 30 on each of the three axes until a caller assigns MovementSpeed.
        /// </summary>
        private Vector3 movementSpeed = new Vector3(30f, 30f, 30f);

        public Behaviour Behaviour
        {
            [DebuggerStepThrough]
            get { return behaviour; }
        }

        public Inventory Inventory
        {
            [DebuggerStepThrough]
            get { return inventory; }
        }


        public Vector3 MovementSpeed
        {
            [DebuggerStepThrough]
            get { return movementSpeed; }
            [DebuggerStepThrough]
            set { movementSpeed = value; }
        }
    }
}
