/*
 * Holds the constant text that explains why an action was created, as composite format strings
 * with numbered placeholders such as {0}. It also holds fallback values and a length cap.
 * Top-level strings cover apps and configurations, and the nested classes group messages for
 * specific areas.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Utilities;

public static class ActionReasonMessages
{
    /// <summary>
    /// Cap of 2048 characters for a creation reason. The constant enforces nothing by itself.
    /// </summary>
    public const int MaxActionCreationReasonLength = 2048;

    /// <summary>
    /// Fallback text for a value that could not be determined, distinct from `NotApplicableValue`.
    /// </summary>
    public const string UnknownValue = "Unknown";
    public const string NotApplicableValue = "N/A";

    public const string ActionCreationReasonNotDetermined = "Reason undetermined.";

    // Apps
    public const string NotEntitledFormat = "{0} is no longer assigned to the device.";
    /// <summary>
    /// Takes the name, then the required version. For example, `string.Format(NotInstalledFormat,
    /// "App", "2.1")` gives "App assigned but not installed on device. Required version: '2.1'."
    /// The next format takes only the name.
    /// </summary>
    public const string NotInstalledFormat = "{0} assigned but not installed on device. Required version: '{1}'.";
    public const string NotInstalledNoVersionFormat = "{0} assigned but not installed on device.";
    /// <summary>
    /// Takes the name, the version before and the version after. The rollback format below takes
    /// the same three arguments in the same order.
    /// </summary>
    public const string UpgradeRequiredFormat = "{0} version upgrade required: '{1}' -> '{2}'.";
    public const string RollbackRequiredFormat = "{0} version rollback required: '{1}' -> '{2}'.";
    public const string VersionUpgradeFormat = "{0} version updated from '{1}' to '{2}'.";
    public const string RemovalRequiredFormat = "{0} removal required due to a system or admin change.";
    public const string VersionChangeRequiredFormat = "{0} version change required from '{1}' to '{2}'.";
    public const string OverrideActionFormat = "{0} action generated due to a system or admin change.";
    /// <summary>
    /// {0} is the resource and {1} is the last reported managed app status.
    /// </summary>
    public const string RetryingInstallFormat = "Retrying {0} installation. Last reported managed app status: '{1}'.";
    public const string ExecutionRequiredFormat = "{0} assigned to device and scheduled for execution.";
    public const string ResourceAssignedFormat = "{0} assigned to device. Required version: '{1}'.";
    public const string ResourceNotAppliedFormat = "{0} no longer applied to the device.";
    public const string ResourceNotPresentFormat = "{0} assigned but not present on device. Required version: '{1}'.";

    // Configurations
    public const string ClearConfigRequiredFormat = "Workflow {0} deployment type changed from Auto to On-Demand, script triggers removal required.";


    /// <summary>
    /// Deployment parameter messages. The added and removed formats take a name and a value, while
    /// the updated format takes a name plus old and new values.
    /// </summary>
    public static class Adp
    {
        public const string DeploymentParameterAddedFormat = "New deployment parameter added: '{0}' = '{1}'.";
        public const string DeploymentParameterUpdatedFormat = "Deployment parameter updated: '{0}' changed from '{1}' to '{2}'.";
        public const string DeploymentParameterRemovedFormat = "Deployment parameter removed: '{0}': '{1}'.";
    }


    public static class Apps
    {
        public const string DeploymentVersionUpdatedFormat =
            "Application configuration changed. Deployment version updated from '{0}' to '{1}'.";
    }

    public static class TargetedSystemUpdate
    {
        /// <summary>
        /// {0} is the article ID and {1} is the revision.
        /// </summary>
        public const string RetryingInstallSystemUpdateFormat = "Retrying system update due to previous failure. Article ID: '{0}'. Revision: '{1}'.";

        public const string UpgradeAndRetryFormat =
            "Version upgrade required from '{0}' to '{1}'. Previous download failed; retrying update installation.";
    }
    public static class UpdatePolicy
    {
        /// <summary>
        /// Contains no placeholders, so the text can be used without formatting.
        /// </summary>
        public const string PolicyConfigurationUpdateRequiredFormat = "Policy configuration update required.";
        public const string PolicyVersionChangedFormat = "Policy version changed from '{0}' to '{1}'.";
    }

}
