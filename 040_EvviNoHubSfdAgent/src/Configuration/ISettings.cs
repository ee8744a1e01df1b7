namespace EvviNo.Hub.SfdAgent.Configuration
{
    /// <summary>
    /// Defines a common system agent to access persisted settings.
    /// </summary>
    public interface ISettings
    {
        /// <summary>
        /// Returns false when the value is missing or cannot be read as T.
        /// </summary>
        bool GetValue<T>(string name, out T value);
        bool HasValue(string name);
        bool SetValue<T>(string name, T value);
        bool DeleteValue(string name);
    }
}
