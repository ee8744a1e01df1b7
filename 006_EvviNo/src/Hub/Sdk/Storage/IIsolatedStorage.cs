namespace EvviNo.Hub.Sdk.Storage
{
    /// <summary>
    /// This interface defines an isolated storage object for persisting values by key on a device.
    /// </summary>
    public interface IIsolatedStorage
    {
        /// <summary>
        /// This method gets the value stored at the key.
        /// </summary>
        /// <param name="key">The key to lookup.</param>
        /// <returns>The value string or empty string if not found.</returns>
        string Get(string key);

        /// <summary>
        /// This method gets the value stored at the key.
        /// </summary>
        /// <typeparam name="T">The type to deserialize and return.</typeparam>
        /// <param name="key">The key to lookup.</param>
        /// <returns>The serialized object of type T if found, otherwise returns the default value of T.</returns>
        T Get<T>(string key);

        /// <summary>
        /// This method remove the value stored at the specified key.
        /// </summary>
        /// <param name="key">The key to remove from storage.</param>
        /// <returns>True if removed, otherwise false.</returns>
        bool Remove(string key);

        /// <summary>
        /// This method stores the value at the specified key.
        /// </summary>
        /// <param name="key">The key to store the value.</param>
        /// <param name="value">The value to store.</param>
        /// <typeparam name="T">Generic type.</typeparam>
        /// <returns>True if stored, otherwise false.</returns>
        bool Set<T>(string key, T value);

        /// <summary>
        /// This method stores the value at the specified key.
        /// </summary>
        /// <param name="key">The key to store the value.</param>
        /// <param name="value">The value to store.</param>
        /// <returns>True if stored, otherwise false.</returns>
        bool Set(string key, string value);
    }
}
