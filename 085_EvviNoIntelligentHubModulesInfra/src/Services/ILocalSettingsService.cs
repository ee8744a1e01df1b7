using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Local settings service.
    /// </summary>
    public interface ILocalSettingsService
    {
        /// <summary>
        /// Gets value of the value currently in local settings
        /// </summary>
        /// <param name="key">Key for which we have to find the value in local settings</param>
        /// <returns>Returns value of this API</returns>
        string GetValue(string key);

        /// <summary>
        /// Gets value of the value currently in local settings
        /// </summary>
        /// <param name="containerName">Name of the container where the specified value which is to be fetched is kept.</param>
        /// <param name="key">Key for which we have to find the value in local settings</param>
        /// <returns>Returns value corresponding to the gives key</returns>
        string GetValue(string containerName, string key);

        /// <summary>
        /// Sets value into local settings.
        /// </summary>
        /// <param name="key">Name/Key which is to be set</param>
        /// <param name="value">Value which is to be set corresponding to the key/name</param>
        void SetValue(string key, object value);

        /// <summary>
        /// Lists the local settings keys that are feature flags.
        /// </summary>
        IList<string> GetAllFeatureFlags();

        /// <summary>
        /// Removing a key that does not exist is treated as a no-op.
        /// </summary>
        void Remove(string key);
    }
}
