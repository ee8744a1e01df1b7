using EvviNo.Hub.SfdAgent.Common;
using static System.Environment;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    public class Settings : ISettings
    {
        private readonly IStateStore stateStore;

        public Settings(IStateStore stateStore)
        {
            this.stateStore = stateStore;
        }

        //
        // ISettings
        //
        /// <summary>
        /// Get setting value by name, returns false if setting not set. Use HasValue to determine if a value is set including no value.
        /// </summary>
        /// <typeparam name="T">Data type to store/retrieve value from/to.</typeparam>
        /// <param name="name">Name (state path) of setting to get value.</param>
        /// <param name="value">Value to get from setting. Default value of type T if setting not set.</param>
        /// <returns>true if value is set; false the setting is not set.</returns>
        public bool GetValue<T>(string name, out T value) => stateStore.GetCommonStoreValue(name, out value);

        /// <summary>
        /// Check if setting is set.
        /// </summary>
        /// <param name="name"></param>
        /// <returns>true if set, false otherwise.</returns>
        public bool HasValue(string name) => stateStore.HasCommonStoreValue(name);

        /// <summary>
        /// Set setting to value.
        /// </summary>
        /// <typeparam name="T">Data type to store/retrieve value from/to.</typeparam>
        /// <param name="name">Name (state path) of setting to set.</param>
        /// <param name="value">Value to set setting to.</param>
        /// <returns>true if operation succeeded; false otherwise.</returns>
        public bool SetValue<T>(string name, T value) => stateStore.SetCommonStoreValue(name, value);

        /// <summary>
        /// Remove setting from store.
        /// </summary>
        /// <param name="name">Name (state path) of setting to remove.</param>
        /// <returns>true if operation succeeded; false otherwise.</returns>
        public bool DeleteValue(string name) => stateStore.DeleteCommonStoreValue(name);
    }
}
