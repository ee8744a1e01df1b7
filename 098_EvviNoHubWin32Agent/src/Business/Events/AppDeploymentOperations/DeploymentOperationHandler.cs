/*
 * Reacts to a deployment operation from the hub. It looks up the matching application for the
 * active user or the system, derives the installation status from both, and passes status,
 * application and operation to the deployment status handler.
 */
using System;
using System.Threading.Tasks;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Business.ApplicationDetailsHelper;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations;
using EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Extension;

namespace EvviNo.Hub.Win32Agent.Business.Events.AppDeploymentOperations;

public class DeploymentOperationHandler(
    ILogger<DeploymentOperationHandler> logger,
    IApplicationHelper applicationHelper,
    IUserMapProvider userMapProvider,
    IAppDeploymentStatusHandler appDeploymentStatusHandler) : IDeploymentOperationHandler
{

    /// <summary>
    /// Null data or an empty message id completes at once. Otherwise the private task is returned
    /// without being awaited here, and exceptions are caught inside it.
    /// </summary>
    public Task HandleHubDataChangeAsync(string messageid, string cacheName, DeploymentOperation? data)
    {
        if (data == null || string.IsNullOrEmpty(messageid))
        {
            return Task.CompletedTask;
        }

        logger.LogInformation(" Received Hub Data Change {messageid}, {cacheName}", messageid, cacheName);
        return this.HandleDataChangeAsync(data);
    }

    private async Task HandleDataChangeAsync(DeploymentOperation data)
    {
        try
        {
            if (data == null || string.IsNullOrEmpty(data.ProductCode))
            {
                return;
            }

            // The active user's SID lets the lookup choose a user-scope or system-scope
            // application for the product code. With no match, the operation is ignored.
            var activeUserSid = await userMapProvider.GetActiveUserSidAsync().ConfigureAwait(false);

            var applicationData = await applicationHelper.GetUserOrSystemApplicationAsync(data.ProductCode, activeUserSid).ConfigureAwait(false);
            if (applicationData == null)
            {
                return;
            }

            logger.LogInformation("App data : {Data}", applicationData.ToString());
            logger.LogInformation("Deployment data : {Data}", data.ToString());

            var status = applicationData.GetApplicationInstallationStatus(data);
            logger.LogInformation("Installation status: {Status}", status.ToString());
            // Passing the operation makes the status handler use the operation-specific overloads
            // for sampling, reboots and deferrals.
            await appDeploymentStatusHandler.ProcessInstallationStatusAsync(status, applicationData, data).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Exception");
        }
    }
}
