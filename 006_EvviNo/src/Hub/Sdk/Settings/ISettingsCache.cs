namespace EvviNo.Hub.Sdk.Settings
{
    /// <summary>
    /// The settings cache interface.
    /// </summary>
    public interface ISettingsCache
    {
        /// <summary>
        /// Deletes the specified key.
        /// </summary>
        /// <param name="key">The key to delete.</param>
        void Delete(string key);
        
        /// <summary>
        /// Gets the specified key.
        /// </summary>
        /// <typeparam name="T">The specified type of the value.</typeparam>
        /// <param name="key">The key to lookup.</param>
        /// <returns>The value.</returns>
        T Get<T>(string key);

        /// <summary>
        /// Sets the value for the specified key.
        /// </summary>
        /// <typeparam name="T">The specified type of the value.</typeparam>
        /// <param name="key">The key to store the value.</param>
        /// <param name="value">The value to store.</param>
        void Set<T>(string key, T value);
    }
}
