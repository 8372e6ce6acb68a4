using System;

namespace Callavio.Maths.Filters
{
    /// <summary>
    /// An averaging filter each of whose locations are assigned
    /// a constant weight, if they are within a certain distance
    /// or zero otherwise.
    /// </summary>
    public class BoxFilter : Function1D
    {
        private float radius;
        private float oneOverTwoRadius;

        /// <summary>
        /// The box radius. Points further than this distance away from
        /// the filter centre will be assigned a weight of zero.
        /// </summary>
        public float Radius
        {
            get { return radius; }
            set
            {
                radius = value;
                // The weight is cached so that Evaluate only has to compare. A radius of 2 gives a
                // weight of 0.25 over [-2, 2], which totals 1. A radius of zero gives infinity.
                oneOverTwoRadius = 1 / (value * 2);
            }
        }

        public BoxFilter(float radius)
        {
            this.Radius = radius;
        }

        public override float Evaluate(float location)
        {
            // A location exactly on the radius still counts as inside.
            if (Math.Abs(location) > radius)
            {
                return 0;
            }
            else
            {
                return oneOverTwoRadius;
            }
        }
    }
}
