/*
 * Enumerations naming workflow tasks, DSM state task and subtask types, command script types and
 * monitored group types. No member has an explicit value, so each number is the member's position;
 * inserting a member in the middle renumbers every later one and would change the meaning of any
 * value already stored as a number.
 */
using System;

namespace Core.Model
{
    public enum WorkflowTask
    {
        Init,
        DetectApplication,
        DownloadApplication,
        InstallApplication,
        UninstallApplication,
        CheckPresence,
        TestPresence,
        /// <summary>
        /// None is 7, not 0; Init is the zero value, so an unset WorkflowTask reads as Init.
        /// </summary>
        None,
        /// <summary>
        /// WorkflowTask.Snapshot is 8 and Change is 9, while SampleType.Snapshot is 0 and Change is
        /// 1, so converting between the two enums must go by name, not by number.
        /// </summary>
        Snapshot,
        Change,
        Action,
        HandleSensor,
        Bootstrap,
        DownloadBaseline,
        InstallBaseline,
        UninstallBaseline,
        ApplyBaselineConfiguration,
        RemediateBaselineSettings,
        UploadDsmData,
        HandleDsmTasks,
        DetectWindowsFeature,
        //when you add a new workflow task, make sure to add to
        //hidden and included folder regexes

        CheckStatus,
        /// <summary>
        /// The comments above do not interrupt the numbering: CheckStatus is 21 and ReportStatus is
        /// 22.
        /// </summary>
        ReportStatus,
        SendHeartBeat,
        UploadCustomQueryResults,
        HandleChangedSensors,
        FeatureEpStatusReporting,

        // EntityProvisioning
        AcceptEntityProvisioningRequest,
        PrepareExpectedStateModel,
        ProcessActualState,
        ResourceActionInvoker
    }

    public enum DsmStateTaskType
    {
        ManagedApplications,
        ManagedFiles,
        ManagedGpo,
        ManagedPolicies,
        ManagedPrimitiveRegistry,
        ManagedScripts,
        ManagedCustomResource,
        ManagedLgpo,
        ManagedBitlocker,
        ManagedSecurityPolicy,
        DemElevatedNotifications
    }

    /// <summary>
    /// Thirty members numbered 0 to 29; ApplyBitlockerPolicies, for example, is 27.
    /// </summary>
    public enum DsmStateSubTaskType
    {
        DownloadFiles,
        ResolveApplicationPackage,
        ResolveAppDependencies,
        InstallPerUserApps,
        InstallPrimaryApps,
        UninstallApps,
        DownloadFilesForSequencing,
        WaitUntilLockIsAvailable,
        InstallSequencedApp,
        UninstallSequencedApp,
        ApplyApplicationMutex,
        ResolveFileProvisionPackage,
        EvaluateFileAction,
        GenerateLgpoScriptsInCommands,
        ApplyLgpoPolicies,
        GenerateScriptsInCommands,
        ApplyScriptPolicy,
        GenerateGpoInCommands,
        ApplyGpoPolicies,
        GenerateRegistryKeyCommands,
        ApplyRegistryKeyPolicy,
        GenerateCustomResourceCommands,
        ApplyCustomResourcePolicy,
        DownloadFilesForCustomResource,
        GenerateActivationScripts,
        GeneratePolicyScripts,
        GeneratePolicyScriptsAndGpoPolicies,
        ApplyBitlockerPolicies,
        GenerateSecurityPolicyScripts,
        ApplyElevatedAppPolicies,
    }

    public enum CommandScriptType
    {
        DetectApps,
        AppInstall, 
        AppUninstall,
        TestFiles,
        BaselineApply,
        ManagedResourceActivate,
        ManagedResourcePolicy,
        DemElevatedNotification,
    }

    /// <summary>
    /// None is 0 and All is 1, so an unset MonitoredGroupType reads as None.
    /// </summary>
    public enum MonitoredGroupType
    {
        None,
        All,
        Resources,
        Sensors, 
        Snapshot,
        Change,
        ResourceRegistry,
        SnapshotRegistry,
        ChangeRegistry
    }
}
