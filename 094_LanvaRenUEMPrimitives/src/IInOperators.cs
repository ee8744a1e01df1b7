namespace LanvaRen.UEM.Primitives
{
    public interface IInOperators<in T>
    {
        /// <summary>
        ///     Checks if the given value is present in the vector
        /// </summary>
        /// <param name="vector">the vector</param>
        /// <returns>true if present else false</returns>
        bool In(T[] vector);

        /// <summary>
        ///     Checks if the given value is not present in the vector
        /// </summary>
        /// <param name="vector">the vector</param>
        /// <returns>true if not present else false</returns>
        bool NotIn(T[] vector);
    }
}
