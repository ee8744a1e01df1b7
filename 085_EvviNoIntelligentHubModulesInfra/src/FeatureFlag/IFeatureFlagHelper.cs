namespace EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag
{
    /// <summary>
    /// This behavior provides definition for feature flag helpers 
    /// </summary>
    public interface IFeatureFlagHelper
    {
        /// <summary>
        /// Provides feature flag value based on the given feature key name
        /// </summary>
        /// <param name="featureName">feature key name</param>
        /// <returns>boolean value if the feature flag value exist else false</returns>
        bool GetDevFeatureFlag(string featureName);

        /// <summary>
        /// Provides feature flag value based on the given feature key name
        /// </summary>
        /// <param name="featureKey">feature key name</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>boolean value if the feature flag value exist else false</returns>
        bool GetFeatureFlag(string featureKey, bool defaultValue = false);

        /// <summary>
        /// Provides feature flag value based on the given feature key
        /// </summary>
        /// <typeparam name="T">Generic type</typeparam>
        /// <param name="featureKey">feature key name</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>The expected value else default value</returns>
        T GetFeatureKeyValue<T>(string featureKey, T defaultValue = default);

        /// <summary>
        /// Stores the given value under the given feature key.
        /// </summary>
        /// <param name="featureKey">The name of the key under which the value has to be stored</param>
        /// <param name="value">the value of key which is to be stored</param>
        /// <returns>will return true on successful entering of value for a given key</returns>
        bool SetFeatureKeyValue(string featureKey, object value);

        /// <summary>
        /// Deletes the feature key of the given key name
        /// </summary>
        /// <param name="featureKey">feature key name to be deleted</param>
        void DeleteFeatureKey(string featureKey);
    }
}
