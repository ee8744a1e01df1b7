namespace LanvaRen.UEM.Primitives
{
    public interface IRangeOperators<in T>
    {
        /// <summary>
        ///     Checks if the given value is in the range specified.
        /// </summary>
        /// <param name="lower">the lower bound</param>
        /// <param name="upper">the upper bound</param>
        /// <returns>true if in range else false</returns>
        /// <exception cref="System.IO.InvalidDataException">Thrown when lower bound is greater than upper bound</exception>
        bool InRange(T lower, T upper);

        /// <summary>
        ///     Checks if the given value is not in the range specified.
        /// </summary>
        /// <param name="lower">the lower bound</param>
        /// <param name="upper">the upper bound</param>
        /// <returns>true if not in range else false</returns>
        /// <exception cref="System.IO.InvalidDataException">Thrown when lower bound is greater than upper bound</exception>
        bool NotInRange(T lower, T upper);
    }
}
