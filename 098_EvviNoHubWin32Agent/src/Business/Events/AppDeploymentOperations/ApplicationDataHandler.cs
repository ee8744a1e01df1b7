/*
 * Receives application data changes from the hub, but only when the stage-based flow is enabled.
 * It first queues an app alert, then passes the derived installation status to the deployment
 * status handler. No DeploymentOperation is passed, so the status handler takes its
 * application-data-only paths.
 */
using System;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Extension;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;

/// <summary>
/// Handles Application Data change events from Hub
/// </summary>
/// <param name="logger">logger instance</param>
/// <param name="appAlertChangeCoordinator">AppAlert Coordinator to enqueue the application data</param>
/// <param name="appDeploymentStatusHandler">AppDeploymentStatus handler to process the app installation status</param>
/// <param name="sfdUtility">SFD Utility to check which flow is enabled</param>
public class ApplicationDataHandler(ILogger<ApplicationDataHandler> logger,
    IAppAlertChangeCoordinator appAlertChangeCoordinator,
    IAppDeploymentStatusHandler appDeploymentStatusHandler,
    ISfdUtility sfdUtility) : IHubDataHandler<ApplicationData>
{
    public async Task HandleDataChangeAsync(string messageId, string cacheName, string dataName, string dataHash, ApplicationData? data)
    {
        if (!sfdUtility.IsStageBasedFlowEnabled())
        {
            logger.LogDebug("Stage based flow is not enabled. Skipping handling application data. " +
                           "Message: {MessageId}, CacheName: {CacheName}, DataName: {DataName}",
                           messageId, cacheName, dataName);
            return;
        }
        try
        {
            if (data == null)
            {
                return;
            }

            logger.LogInformation("Handling application data. Message: {MessageId}, CacheName: {CacheName}, Stage: {Stage}", messageId, cacheName, data.Stage);

            // Data is dropped only when both the product code is empty and the stage is None.
            // Either one alone is enough to continue to the alert.
            if (string.IsNullOrEmpty(data.ProductCode) && data.Stage == DeploymentStage.None)
            {
                return;
            }

            // The alert is queued before status processing, so an exception in the status handler
            // does not undo it.
            await appAlertChangeCoordinator.EnqueueApplicationDataAlertAsync(data).ConfigureAwait(false);

            var status = data.GetApplicationInstallationStatus();
            logger.LogInformation("App: {AppData}, Installation status:  {Status}", data, status.ToString());
            await appDeploymentStatusHandler.ProcessInstallationStatusAsync(status, data).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Exceptions are logged with the message context and swallowed, so the caller never
            // sees a failure.
            logger.LogError(e, "Error handling application data. Message: {MessageId}, CacheName: {CacheName}, DataName: {DataName}, ProductCode: {ProductCode}, Stage: {Stage}",
                messageId, cacheName, dataName, data.ProductCode, data.Stage);
        }
    }
}
