namespace Callavio.Physics
{
    /// <summary>
    /// A class representing an ordinary differential equation.
    /// </summary>
    public abstract class Ode
    {
        private double[] dependantVariables;
        private double time;

        /// <summary>
        /// The number of dependent variables is fixed here and cannot change afterwards.
        /// </summary>
        protected Ode(int numberOfEquations)
        {
            this.dependantVariables = new double[numberOfEquations];
        }

        /// <summary>
        /// Gets an array of dependant variables.
        /// </summary>
        public double[] DependantVariables
        {
            // This returns the array itself, not a copy, so callers can change the state in place.
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.dependantVariables; }
        }

        /// <summary>
        /// Gets or sets the time at which the Ode is being evaluated.
        /// </summary>
        public double Time
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return this.time; }
            [System.Diagnostics.DebuggerStepThrough]
            set { this.time = value; }
        }

        /// <summary>
        /// Derived classes return the right-hand side of the equation for the given time and
        /// variables.
        /// </summary>
        public abstract double [] GetRightHandSide(double time, double[] dependantVariables,
                                                   double[] deltaDependantVariables, double deltaTime, 
                                                   double dependantVariableScale);
    }

    /// <summary>
    /// Represent the equations of motion for a basic Newtonian projectile.
    /// </summary>
    public abstract class ProjectileOde : Ode
    {
        /// <summary>
        /// The default projectile starts at the origin with zero muzzle velocity and default
        /// properties.
        /// </summary>
        public ProjectileOde()
            : this(Microsoft.Xna.Framework.Vector3.Zero, 
                   Microsoft.Xna.Framework.Vector3.Zero, 
                   new Weapons.ProjectileProperties())
        { }

        public ProjectileOde(
            Microsoft.Xna.Framework.Vector3 initialPosition,
            Microsoft.Xna.Framework.Vector3 muzzleVelocity, 
            Weapons.ProjectileProperties properties)
            : base(1)
        { }
    }
}
