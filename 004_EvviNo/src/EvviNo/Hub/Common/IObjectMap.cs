namespace EvviNo.Hub.Common
{
    /// <summary>
    ///     Interface for common object map (Dictionary,JSonObject)
    /// </summary>
    public interface IObjectMap
    {
        /// <summary>
        /// Get the Value for the given key parameter
        /// </summary>
        /// <param name="name">The name.</param>
        object GetValue(string name);
    }
}
