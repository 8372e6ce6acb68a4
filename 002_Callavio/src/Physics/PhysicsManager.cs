namespace Callavio.Physics
{
    using Microsoft.Xna.Framework;

    using Callavio.AI.Entities.Managers;

    /// <summary>
    /// A class handling various physical actions.
    /// </summary>
    public class PhysicsManager : GlobalManager
    {
        /// <summary>
        /// The gravitational constant in SI units.
        /// </summary>
        public const double GravitationalConstant = 6.67420E-11;

        /// <summary>
        /// Planks constant in joule seconds.
        /// </summary>
        public const double PlanksConstantInJouleSeconds = 6.6260693E-34;

        /// <summary>
        /// Plancks constants, in electron volt seconds.
        /// </summary>
        public const double PlanksConstantInElectronVoltSeconds = 4.13566743E-15;

        /// <summary>
        /// The reduced Planks constant or Dirac constant, in Joule seconds.
        /// </summary>
        public const double DiracConstantInJouleSeconds
            = 1.054571653018325E-34;

        /// <summary>
        /// The reduced Planks constant or Dirac constant, in eV seconds.
        /// </summary>
        public const double DiracConstantInElectronVoltSecond
            = 6.582118961522404E-16;

        /// <summary>
        /// Boltzmann's constant in Joule kelvins.
        /// </summary>
        public const double BoltzmannConstantInJouleKelvins = 1.3806505E-23;

        /// <summary>
        /// Boltzmanns constant in electron volts.
        /// </summary>
        public const double BoltzmannConstantInElectronVoltSeconds = 8.617343E-05;

        #region Fields
        /// <summary>
        /// The default is 9.81 m/s² pointing along negative Y.
        /// </summary>
        private static Vector3 g = new Vector3(0, -9.81f, 0);

        #endregion

        /// <summary>
        /// This is static, so a new value applies to every user of GlobalGravity and not to just
        /// one manager instance.
        /// </summary>
        public static Vector3 GlobalGravity
        {
            get { return g; }
            set { g = value; }
        }

        #region Constructors

        /// <summary>
        /// The manager registers under the name "Physics manager", and false is passed as the
        /// second base argument.
        /// </summary>
        public PhysicsManager(Game game)
            : base("Physics manager", false, game)
        {
        }

        #endregion Constructors
    }
}
