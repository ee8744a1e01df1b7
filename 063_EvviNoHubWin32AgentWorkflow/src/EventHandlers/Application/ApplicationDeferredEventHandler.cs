/*
 * Reacts to deferral-status events for app deployments. The event's operation id is used to fetch
 * the matching deployment operation from the "AppOperations" data through the communication
 * handler. Only the Install state goes on to ask the workflow status provider to clear step status
 * info for that operation's product code. Defer, Cancel and every other state just log a warning.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Win32Agent.Common.Util;
using Core.Provider;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Enums;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Application
{
    /// <summary>
    /// Handles deferred app events.
    /// </summary>
    public class ApplicationDeferredEventHandler : IApplicationDeferredEventHandler
    {
        private readonly IWorkflowStatusProvider workflowStatusProvider;
        private readonly ILogger<ApplicationDeferredEventHandler> logger;
        private readonly IHandleCommunication handleCommunication;

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationDeferredEventHandler"/> class.
        /// </summary>
        public ApplicationDeferredEventHandler(
            IWorkflowStatusProvider workflowStatusProvider,
            ILogger<ApplicationDeferredEventHandler> logger,
            IHandleCommunication handleCommunication)
        {
            Enforce.NotNull(workflowStatusProvider, nameof(workflowStatusProvider));
            Enforce.NotNull(handleCommunication, nameof(handleCommunication));
            Enforce.NotNull(logger, nameof(logger));

            this.workflowStatusProvider = workflowStatusProvider;
            this.handleCommunication = handleCommunication;
            this.logger = logger;
        }

        /// <inheritdoc/>        
        public async Task HandleDeploymentQueryExecDeferralStatusAsync(DeploymentQueryExecDeferralStatus deploymentQueryExecDeferralStatus)
        {
            Enforce.NotNull(deploymentQueryExecDeferralStatus, nameof(deploymentQueryExecDeferralStatus));

            // The lookup runs before the switch, so it happens for every state, not just Install.
            // Later code reads the result through null-conditional access, so a null result is
            // passed along rather than dereferenced.
            var deploymentOperation = await handleCommunication.GetDataAsync<DeploymentOperation>("AppOperations", deploymentQueryExecDeferralStatus.OperationId).ConfigureAwait(false);

            logger.LogDebug("Received deployment query execution status event: {@deploymentQueryExecDeferralStatus} and corresponding {@DeploymentOperation}", deploymentQueryExecDeferralStatus, deploymentOperation);
            
            switch (deploymentQueryExecDeferralStatus.State)
            {
                case QueryExecDeferralState.Install:
                    await AttemptToClearStepStatusInfoForDeferredWorkflowStepAsync(deploymentOperation).ConfigureAwait(false);
                    break;

                // Defer and Cancel are listed but share the default branch, so they only log a
                // warning and change no stored status.
                case QueryExecDeferralState.Defer:
                case QueryExecDeferralState.Cancel:
                default:
                    logger.LogWarning("Deployment query execution status: {State} is not handled currently.", deploymentQueryExecDeferralStatus.State);
                    break;
            }

            // Null-conditional access keeps this log line from throwing when no operation was
            // found.
            logger.LogDebug("Deployment query execution status event processing completed: {OperationId}", deploymentOperation?.OperationId);
        }

        /// <summary>
        /// Runs only for the Install state, and it writes the warning on every call before asking
        /// for the clear.
        /// </summary>
        private async Task AttemptToClearStepStatusInfoForDeferredWorkflowStepAsync(DeploymentOperation deploymentOperation)
        {
            logger.LogWarning(
                "Product code {ProductCode} not found in the tracking dictionary: {OperationId}. Attempting to retrieve step details from repository and clear the stepStatusInfo.",
                deploymentOperation?.ProductCode,
                deploymentOperation?.OperationId);

            // The product code may be null when the lookup found nothing. The provider also
            // receives the Error status, the deferred-dispatch step status code and the install
            // activity name. How these select and change the step is up to the provider.
            await workflowStatusProvider.ClearStepStatusInfoAsync(deploymentOperation?.ProductCode, WorkflowStatus.Error, WorkflowStepStatusCode.DEFERRED_WORKFLOW_STEP_REQUEST_DISPATCHED_TO_DEVICE, "lordadex:activity:Windows10.InstallApplication").ConfigureAwait(false);
        }
    }
}
