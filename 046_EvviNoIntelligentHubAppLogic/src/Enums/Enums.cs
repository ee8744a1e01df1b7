/*
 * Declares small enums for database actions, device ownership types used when registering a
 * device, toast notification kinds, and how a native app is launched.
 */
namespace EvviNo.IntelligentHub.App.Logic.Enums
{
    using System.Runtime.Serialization;
    using Stateless;

    /// <summary>
    /// Database action.
    /// </summary>
    internal enum DbAction
    {
        Delete,
        Update,
        Add,
        NoAction
    }

    /// <summary>
    /// Ownership types on device used in registering device.
    /// </summary>
    public enum OwnershipTypes
    {
        CORPORATE_DEDICATED,
        EMPLOYEE_OWNED,
        CORPORATE_SHARED,
        NONE
    }

    public enum ToastNotificationType
    {
        None,
        IndividualAppInstall,
        ConsolidatedInstallProgress,
        AppInstallationSuccessful,
        AppInstallationFailed
    }

    public enum NativeAppLaunchType
    {
        /// <summary>
        /// EnumMember gives the wire names "launchPath" and "launchUri" to serializers that honor
        /// that attribute.
        /// </summary>
        [EnumMember(Value = "launchPath")] LaunchPath,
        [EnumMember(Value = "launchUri")] LaunchUri
    }
}
