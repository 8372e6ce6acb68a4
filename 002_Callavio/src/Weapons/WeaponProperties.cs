/*
 * A value type holding a weapon's rate of fire, name, barrel length and projectile properties,
 * serializable to XML under the Callavio.Weapons namespace. Each property has a private flag so
 * that its setter takes effect only the first time; later assignments are ignored without error.
 * Because this is a struct, copies carry their flags: a copy made after a value was set cannot
 * change it, while a copy made before can still set it once. Name returns an empty string instead
 * of null.
 */
using System;
using System.Xml.Serialization;

using Callavio.Console;

namespace Callavio.Weapons
{
    /// <summary>
    /// XmlSerializer reads and writes public read/write properties. Deserialising assigns each
    /// property once on a fresh value, so the set-once guards do not block it.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "Callavio.Weapons")]
    public struct WeaponProperties
    {
        #region Fields
        
        private float rateOfFire;
        /// <summary>
        /// The flag, not the value, records whether the field was set, so an explicit 0 also locks
        /// it.
        /// </summary>
        private bool rofSet;

        private string name;
        private bool nameBeenSet;

        private float barrelLength;
        private bool blSet;

        private ProjectileProperties projectileProperties;
        private bool ppSet;
        #endregion

        #region Public properties

        /// <summary>
        /// Constant value that, once set, cannot be unset.
        /// </summary>
        public float RateOfFire
        {
            get { return rateOfFire; }
            set
            {
                if (!rofSet)
                {
                    // The first assignment wins: setting 600 and then 300 leaves 600.
                    rateOfFire = value;
                    rofSet = true;
                }
            }
        }

        public string Name
        {
            get
            {
                // Replacing null here does not touch nameBeenSet, so Name can still be set once
                // afterwards.
                if (name == null)
                    name = "";
                return name;
            }
            set
            {
                if (!nameBeenSet)
                {
                    name = value;
                    nameBeenSet = true;
                }
            }
        }

        /// <summary>
        /// Constant value that, once set, cannot be unset.
        /// </summary>
        public float BarrelLength
        {
            get { return barrelLength; }
            set
            {
                if (!blSet)
                {
                    barrelLength = value;
                    blSet = true;
                }
            }
        }

        /// <summary>
        /// Constant value that, once set, cannot be unset.
        /// </summary>
        public ProjectileProperties ProjectileProperties
        {
            get { return projectileProperties; }
            set
            {
                if (!ppSet)
                {
                    // Like the other setters, only the first assigned ProjectileProperties is
                    // kept.
                    projectileProperties = value;
                    ppSet = true;
                }
            }
        }
        #endregion
    }
}
