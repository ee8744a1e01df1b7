namespace EvviNo.Hub.Common
{
    /// <summary>
    /// The privacy settings key.
    /// </summary>
    public class PrivacySettingsKey
    {
        /// <summary>
        /// The settings key for collect unmanaged app list sample.
        /// </summary>
        public const string CollectUnmanagedAppListSample = "CollectUnmanagedAppListSample";
    }
}
