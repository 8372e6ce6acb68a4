namespace Callavio.Maths
{
    /// <summary>
    /// Represents a function that takes one argument of type TIn, and returns a value of type TOut.
    /// This class is abstract; inherits must complete the definition of the <code>Evaluate</code> method.
    /// </summary>
    /// <typeparam name="TInput">The argument type of the function.</typeparam>
    /// <typeparam name="TOutput">The function's range type.</typeparam>
    public abstract class Function<TInput, TOutput>
    {
        /// <summary>
        /// Evaluates the function at <code>location</code>, and returns a value whose type is given by the
        /// second type parameter.
        /// </summary>
        /// <param name="location">The location at which the function is to be evaluated</param>
        /// <returns>The location, transformed by the function.</returns>
        public abstract TOutput Evaluate(TInput location);
    }

    /// <summary>
    /// This fixes both the argument type and the result type to float. The one-dimensional filters
    /// derive from this type.
    /// </summary>
    public abstract class Function1D : Function<float, float>
    {
    }
}
