/*
 * Turns an application's installation status into device-side reactions. It reports install or
 * uninstall samples, hands the app to the reboot and execution-deferral handlers, and then decides
 * whether to send a toast notification over IPC. ProcessInstallationStatusAsync runs these steps
 * in a fixed order, and the optional DeploymentOperation decides which overload of each
 * collaborator is called. A per-instance map from app name to last recorded status is shared by
 * the queue check and the duplicate check. If the same status arrives twice in a row for an app,
 * no second toast is sent.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.UnifiedAppSample;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppListSample;
using EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.AppReboot;
using EvviNo.Hub.Win32Agent.Business.Events.ResourceExecDeferral;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Entity;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Notification;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;

public class AppDeploymentStatusHandler : IAppDeploymentStatusHandler
{
    private readonly IIpcHelper ipcHelper;
    private readonly ISelectiveApplicationListSampleReporter sampleReporter;
    private readonly IUnifiedAppSampleUtility unifiedAppSampleUtility;
    private readonly IHandleManagedApplicationData managedApplicationData;
    private readonly IResourceRebootHandler resourceRebootHandler;
    private readonly IResourceExecDeferralHandler resourceExecDeferralHandler;
    private readonly ILogger<AppDeploymentStatusHandler> logger;
    /// <summary>
    /// Holds the last status recorded per app Name by IsDuplicateToast, and IsAppInQueueStatus
    /// reads it. Entries are added or overwritten here but never removed, so the map lasts as long
    /// as the handler instance.
    /// </summary>
    private readonly ConcurrentDictionary<string, ApplicationDeploymentStatus> toastMap = [];

    public AppDeploymentStatusHandler(IIpcHelper ipcHelper,
        ISelectiveApplicationListSampleReporter sampleReporter,
        IUnifiedAppSampleUtility unifiedAppSampleUtility,
        IHandleManagedApplicationData managedApplicationData,
        IResourceRebootHandler resourceRebootHandler,
        IResourceExecDeferralHandler resourceExecDeferralHandler,
        ILogger<AppDeploymentStatusHandler> logger)
    {
        this.ipcHelper = ipcHelper;
        this.sampleReporter = sampleReporter;
        this.unifiedAppSampleUtility = unifiedAppSampleUtility;
        this.managedApplicationData = managedApplicationData;
        this.resourceRebootHandler = resourceRebootHandler;
        this.resourceExecDeferralHandler = resourceExecDeferralHandler;
        this.logger = logger;
    }

    public async Task ProcessInstallationStatusAsync(ApplicationInstallationStatus applicationInstallationStatus,
        ApplicationData applicationData, DeploymentOperation? deploymentOperation = null)
    {
        // This is evaluated before IsDuplicateToast can overwrite the map, so it sees the status
        // left by the previous event. For example, an app with UserInstalled true and
        // AssumeManaged false returns before any toast unless its recorded status is Queued.
        var isAppUserInstalledAndNotManagedAndNotQueued = !applicationInstallationStatus.AssumeManaged && applicationInstallationStatus.UserInstalled && !this.IsAppInQueueStatus(applicationInstallationStatus);
        // Sampling, reboot and deferral handling run before the status filters below. They
        // therefore happen even for None or Aborted statuses and for unmanaged user-installed
        // apps.
        await this.SendAppSampleAsync(applicationData, applicationInstallationStatus, deploymentOperation).ConfigureAwait(false);
        // Handle reboot required apps
        if (deploymentOperation != null)
        {
            await this.resourceRebootHandler.HandleRebootsAsync(applicationData, deploymentOperation).ConfigureAwait(false);
        }
        else
        {
            await this.resourceRebootHandler.HandleRebootsAsync(applicationData).ConfigureAwait(false);
        }

        var isDefferalNotifiction = deploymentOperation != null
            ? await this.resourceExecDeferralHandler.HandleAppExecDeferralAsync(applicationData, deploymentOperation).ConfigureAwait(false)
            : await this.resourceExecDeferralHandler.HandleAppExecDeferralAsync(applicationData).ConfigureAwait(false);

        // None, Aborted and unmanaged user-installed apps stop here without touching toastMap, so
        // they do not affect later duplicate detection.
        if (applicationInstallationStatus.Status == ApplicationDeploymentStatus.None || applicationInstallationStatus.Status == ApplicationDeploymentStatus.Aborted || isAppUserInstalledAndNotManagedAndNotQueued)
        {
            return;
        }

        // This is called before the other toast conditions are checked, so the map records this
        // status even when the toast is then hidden or skipped. Example: Queued (toast), then
        // Installing (recorded, skipped), then Installed (differs, toast), then Installed again
        // (duplicate, no toast).
        var isDuplicateToast = this.IsDuplicateToast(applicationInstallationStatus);
        // This is true when LastParentId is null or empty. Any status carrying a parent id never
        // raises a toast. The log below writes its negation under DependencyApp.
        var isDependencyApp =
            string.IsNullOrEmpty(applicationInstallationStatus.LastParentId);
        var isSkipToast = applicationInstallationStatus.Status == ApplicationDeploymentStatus.Uninstalled
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.UninstallFailed
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.Downloaded
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.Downloading
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.DownloadFailed
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.Installing
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.InstallScheduled
                          || applicationInstallationStatus.Status == ApplicationDeploymentStatus.DownloadScheduled;
        if (!applicationInstallationStatus.HideNotification && isDependencyApp && !isDuplicateToast && !isDefferalNotifiction && !isSkipToast)
        {
            await this.SendAppDeploymentToastAsync(applicationInstallationStatus).ConfigureAwait(false);
        }
        else
        {
            logger.LogInformation(
                "HideNotification: {HideNotification}, DependencyApp: {IsDependencyApp}, DuplicateToast: {IsDuplicateToast}, " +
                "DeferralNotification: {IsDeferralNotification}, SkipToast: {IsSkipToast}, No toast",
                applicationInstallationStatus.HideNotification, !isDependencyApp, isDuplicateToast, isDefferalNotifiction, isSkipToast);
        }
    }

    /// <summary>
    /// Returns true only when the recorded status is Queued. An app absent from the map counts as
    /// not queued.
    /// </summary>
    private bool IsAppInQueueStatus(ApplicationInstallationStatus applicationInstallationStatus) =>
        this.toastMap.ContainsKey(applicationInstallationStatus.Name) &&
        this.toastMap[applicationInstallationStatus.Name] == ApplicationDeploymentStatus.Queued;

    /// <summary>
    /// Returns true when the incoming status equals the recorded one. Otherwise it records the new
    /// status and returns false. TryUpdate succeeds only if the entry still holds previousStatus,
    /// so a concurrent change makes the update a logged no-op.
    /// </summary>
    private bool IsDuplicateToast(ApplicationInstallationStatus applicationInstallationStatus)
    {
        if (this.toastMap.TryGetValue(applicationInstallationStatus.Name, out var previousStatus))
        {
            if (previousStatus == applicationInstallationStatus.Status)
            {
                return true;
            }

            if (!this.toastMap.TryUpdate(applicationInstallationStatus.Name, applicationInstallationStatus.Status, previousStatus))
            {
                this.logger.LogDebug("App name {Name} could not be updated in Dictionary", applicationInstallationStatus.Name);
            }

            return false;
        }

        if (!this.toastMap.TryAdd(applicationInstallationStatus.Name, applicationInstallationStatus.Status))
        {
            this.logger.LogDebug("App name {Name} already exists in Dictionary", applicationInstallationStatus.Name);
        }

        return false;
    }

    /// <summary>
    /// Looks up the resource key 'Application' plus the status name (for example
    /// ApplicationInstalled) and formats it with the app name. For Queued, the header is the bare
    /// name and the formatted text goes to the progress bar. For other statuses, that text is the
    /// header and the progress bar text is empty. The app name is the Tag within a fixed Group.
    /// </summary>
    private async Task SendAppDeploymentToastAsync(ApplicationInstallationStatus applicationInstallationStatus)
    {
        var resourceManager = new GlobalizationResource();
        var toast = new Toast
        {
            Header = applicationInstallationStatus.Status == ApplicationDeploymentStatus.Queued
                ? applicationInstallationStatus.Name
                : string.Format(resourceManager.GetString($"Application{applicationInstallationStatus.Status.ToString()}"), applicationInstallationStatus.Name),
            IsPersistenceRequired = false,
            ApplicationId = "com.lanvaren.windowsprotectionagent",
            Group = "AppDeploymentNotif",
            Tag = applicationInstallationStatus.Name,
            ProgressBarText = applicationInstallationStatus.Status == ApplicationDeploymentStatus.Queued
                ? string.Format(resourceManager.GetString($"Application{applicationInstallationStatus.Status.ToString()}"), applicationInstallationStatus.Name)
                : string.Empty
        };
        var ipcEntity = new IpcEntity
        {
            IpcTypes = IpcTypes.Notification,
            RequestObject = toast
        };
        await ipcHelper.DelegateToIpcAsync(ipcEntity).ConfigureAwait(false);
    }

    /// <summary>
    /// Sends nothing when unified app sampling is enabled. Otherwise an Installed status sends an
    /// install sample, and an entity whose AppStatus matches MDM_REMOVED (ignoring case) sends an
    /// uninstall sample. The two checks are independent, so both, one or neither may be sent.
    /// </summary>
    private async Task SendAppSampleAsync(ApplicationData applicationData, ApplicationInstallationStatus applicationInstallationStatus, DeploymentOperation? deploymentOperation)
    {
        if (await this.unifiedAppSampleUtility.IsUnifiedAppSamplingEnabledAsync().ConfigureAwait(false))
        {
            // If unified sample is enabled, We don't need to send sample
            return;
        }

        var managedApplicationInformationSampleModel = deploymentOperation != null
            ? await this.managedApplicationData.GetManagedAppSampleEntityAsync(deploymentOperation, applicationData).ConfigureAwait(false)
            : await this.managedApplicationData.GetManagedAppSampleEntityAsync(applicationData).ConfigureAwait(false);
        // A null entity gives a null AppStatus, which string.Equals treats as unequal, so no
        // uninstall sample is sent.
        var isUninstalledStatus = string.Equals(managedApplicationInformationSampleModel?.AppStatus,
            EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations.Enums.AppStatus.MDM_REMOVED.ToString(), StringComparison.OrdinalIgnoreCase);
        if (applicationInstallationStatus.Status == ApplicationDeploymentStatus.Installed)
        {
            await this.sampleReporter.SendInstallSampleAsync(new List<ApplicationData> { applicationData }).ConfigureAwait(false);
        }

        if (isUninstalledStatus)
        {
            await this.sampleReporter.SendUnInstallSampleAsync(new List<ApplicationData> { applicationData }).ConfigureAwait(false);
        }
    }
}
