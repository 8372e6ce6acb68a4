using System;

using Microsoft.Xna.Framework;

namespace Callavio.Maths.Filters
{
    /// <summary>
    /// A gaussian filter. Has an infinite range, but averaging over
    /// 3 standard deviations is likely to be sufficient.
    /// </summary>
    public class GaussianFilter : Function1D
    {
        /// <summary>
        /// This is 1 / sqrt(2 * pi), so Evaluate gives the standard normal density. For example, it
        /// returns 0.3989 at 0 and about 0.2420 at 1.
        /// </summary>
        private const float oneOverRootTwoPi = 0.3989423f;

        public override float Evaluate(float location)
        {
            return oneOverRootTwoPi * (float)Math.Pow(MathHelper.E, -(location * location) / 2);
        }
    }
}
