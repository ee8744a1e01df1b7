/*
 * Reads and writes feature flags and typed feature values by string key, with a separate pair of
 * Sfd getter and setter. It also checks which ResourceType values Dsm and the server support.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.FeatureHelper
{
	public interface IFeatureHelper
	{
		Task<bool> IsFeatureEnabledAsync(string featureKey);

		bool IsFeatureEnabled(string featureKey);

		/// <summary>
		/// This is the non-generic bool overload, and defaultValue is false when omitted.
		/// </summary>
		bool GetFeatureKeyValue(string featureKey, bool defaultValue = false);

        T GetFeatureKeyValue<T>(string featureKey, T defaultValue);

        /// <summary>
        /// The Try form reports success as a bool and hands the value back through the out
        /// parameter.
        /// </summary>
        bool TryGetFeatureKeyValue<T>(string featureKey, out T value);

        T GetSfdFeatureKeyValue<T>(string featureKey, T defaultValue);

        bool SetSfdFeatureKeyValue(string featureKey, object value);

        int GetFeatureModeValue(string featureModeKey);

		bool SetFeatureKeyValue(string featureKey, object value);

		bool IsSupportedTypeOnDsm(ResourceType resourceType);

		bool IsResourceTypeSupportedOnServer(ResourceType resourceType);
        Task SetSfdRefreshContentManifestFeatureFlagAsync();
    }
}
