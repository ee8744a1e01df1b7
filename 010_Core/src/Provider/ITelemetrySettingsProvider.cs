using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider for telemetry settings
    /// </summary>
    public interface ITelemetrySettingsProvider
    {
        /// <summary>
        /// Save telemetry setting
        /// </summary>
        /// <param name="telemetrySetting">Telemetry setting to save</param>
        /// <returns>True if saved</returns>
        Task<bool> SaveSettingAsync(TelemetrySettingModel telemetrySetting);

        /// <summary>
        /// convenience method to save many instances in one call
        /// </summary>
        /// <param name="models">Telemetry setting models to save</param>
        /// <returns>True if saved</returns>
        Task<bool> SaveSettingAsync(IList<TelemetrySettingModel> models);

        /// <summary>
        /// Get setting based on the key
        /// </summary>
        /// <param name="key">Key of the setting model</param>
        /// <returns>Telemetry setting model</returns>
        Task<TelemetrySettingModel> GetSettingAsync(string key);
    }
}
