namespace Callavio.Physics
{
    /// <summary>
    /// A damped spring m x'' + c x' + k x = 0, written as two first-order equations: index 0 is
    /// velocity, index 1 is displacement.
    /// </summary>
    public class SpringOde : Ode
    {
        public double Mass
        {
            get { return mass; }
            set
            {
                mass = value;
                // A mass of 0 makes inverseMass infinite in double arithmetic, not an exception.
                inverseMass = 1 / mass;
            }
        }
        private double mass;
        private double inverseMass;
        public double DampingCoefficient
        {
            get { return dampingCoefficient; }
            set { dampingCoefficient = value; }
        }
        private double dampingCoefficient;
        public double SpringConstant
        {
            get { return springConstant; }
            set { springConstant = value; }
        }
        private double springConstant;
        public double InitialDisplacement
        {
            get { return initialDisplacement; }
            set { initialDisplacement = value; }
        }
        private double initialDisplacement;
        private double velocity;
        private double location;
        /// <summary>
        /// This one array is reused and returned on every call, so callers must copy it before
        /// calling again.
        /// </summary>
        private double[] deltaDependant = new double[2];
        public SpringOde(double mass, double damping, double springConstant, double initialDeflection)
            : base(2)
        {
            Mass = mass;
            DampingCoefficient = damping;
            SpringConstant = springConstant;
            InitialDisplacement = initialDeflection;
            DependantVariables[0] = 0; // Initial velocity
            DependantVariables[1] = initialDeflection;// Initial displacement
        }
        public SpringOde() : this(1, 0, 0, 0) { }
        #region Ode methods
        /// <summary>
        /// Gets the value of the right hand side of the ODE
        /// </summary>
        /// <param name="time">The independant variable</param>
        /// <param name="dependantVariables">The current value of the dependant variables</param>
        /// <param name="deltaDependantVariables">The change in the depenant variables calculated by the ODE solver</param>
        /// <param name="deltaTime">The time step being taken.</param>
        /// <param name="dependantVariableScale">The current scale factor on the dependant variable (0 for time==time, 1 for time==time+deltaTime)</param>
        public override double[] GetRightHandSide(double time, double[] dependantVariables, double[] deltaDependantVariables, double deltaTime, double dependantVariableScale)
        {
            // Evaluates the state at an intermediate stage: the current state plus scale times the
            // solver's trial increment.
            velocity = dependantVariables[0] + dependantVariableScale * deltaDependantVariables[0];
            location = dependantVariables[1] + dependantVariableScale * deltaDependantVariables[1];

            // Returns the increment over deltaTime, not the derivative. For example, with m=1,
            // c=0, k=4, x=1, v=0 and dt=0.1, the velocity change is -0.4.
            deltaDependant[0] = -deltaTime * (dampingCoefficient * velocity + springConstant * location) * inverseMass;
            deltaDependant[1] = deltaTime * velocity;

            return deltaDependant;
        }
        #endregion Ode methods
    }
}
