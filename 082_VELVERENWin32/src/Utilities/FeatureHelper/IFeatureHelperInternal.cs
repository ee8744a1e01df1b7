/*
 * Lower-level access to feature values. Each getter and setter has an overload that also takes a
 * baseKeyPath, and defaultValue is default(T) when omitted.
 */
namespace VELVEREN.Win32.Utilities.FeatureHelper
{
	public interface IFeatureHelperInternal
	{
		bool TryGetFeatureKeyValue<T>(string featureKey, out T value);

		bool SetFeatureKeyValue(string featureKey, object value);

		bool SetFeatureKeyValue(string baseKeyPath, string featureKey, object value);

		T GetFeatureKeyValue<T>(string featureKey, T defaultValue = default);

		T GetFeatureKeyValue<T>(string baseKeyPath, string featureKey, T defaultValue = default);
	}
}
