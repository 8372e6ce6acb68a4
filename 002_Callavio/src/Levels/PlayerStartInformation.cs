using System;

namespace Callavio.Levels
{
    /// <summary>
    /// Defines aspects of where the player is to start for a given level.
    /// </summary>
    [Serializable]
    public class PlayerStartInformation
    {
        /// <summary>
        /// The name is constant and kept out of the property grid.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string Name
        {
            get
            {
                return "Player start information";
            }
        }

        /// <summary>
        /// Defines where on the map the player is to start.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(Microsoft.Xna.Framework.Design.Vector3Converter))]
        public Microsoft.Xna.Framework.Vector3 PlayerStartPosition
        {
            get { return playerStartPosition; }
            set { playerStartPosition = value; }
        }

        /// <summary>
        /// Defines what direction, on each axis, the player's start direction is to be.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(Microsoft.Xna.Framework.Design.Vector3Converter))]
        public Microsoft.Xna.Framework.Vector3 PlayerStartOrientation
        {
            get { return playerStartOrientation; }
            set { playerStartOrientation = value; }
        }

        /// <summary>
        /// Defines the starting health of the player for this level.
        /// </summary>
        public float PlayerStartHealth
        {
            get { return playerStartHealth; }
            set { playerStartHealth = value; }
        }

        /// <summary>
        /// The start health is 100 unless it is set. Orientation and position default to the zero
        /// vector. Because the class is Serializable, renaming these fields can break data that was
        /// saved before.
        /// </summary>
        private float playerStartHealth = 100;
        private Microsoft.Xna.Framework.Vector3 playerStartOrientation, playerStartPosition;
    }
}
