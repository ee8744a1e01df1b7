using LanvaRen.UEM.DesiredStateManagement.Entity;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using VELVEREN.Win32.Utilities.Entitlement;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Audit
{
    /// <summary>
    /// Helper class for common functions over Workflow events.
    /// </summary>
    public class WorkflowEventHelper : IWorkflowEventHelper
    {
        private readonly IManageEntitlementCache entitlementCacheManager;
        private readonly ILogger<WorkflowEventHelper> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowEventHelper"/> class.
        /// </summary>
        /// <param name="entitlementCacheManager">cache manager where entitlement processor is caching the workflow..</param>
        /// <param name="logger">The logger utility.</param>
        public WorkflowEventHelper(IManageEntitlementCache entitlementCacheManager, ILogger<WorkflowEventHelper> logger)
        {
            this.entitlementCacheManager = entitlementCacheManager;
            this.logger = logger;
        }

        /// <summary>
        /// Gets the deployment mode for the provided workflow
        /// </summary>
        /// <param name="workflowUuid"> workflow uuid </param>
        /// <returns> deployment mode value or empty string if not found</returns>
        public string GetDeploymentMode(Guid workflowUuid)
        {
            try
            {
                if (workflowUuid != Guid.Empty && entitlementCacheManager.TryGetCachedEntitlements(out var resourcesResponse))
                {
                    var workflow = resourcesResponse?.Resources?.FirstOrDefault(x => x.Type == ResourceType.WORKFLOWS && x.Uuid == workflowUuid);
                    if (workflow?.Properties?.TryGetValue(LanvaRen.UEM.DesiredStateManagement.Utilities.Constants.Workflow.DEPLOYMENT_MODE, out var deploymentMode) == true)
                    {
                        if (workflow.IsOnboardingDeploymentMode())
                        {
                            logger.LogInformation(
                                $"Onboarding workflow identified for UUID: {{{nameof(workflowUuid)}}}, DeploymentMode: {{DeploymentMode}}",
                                workflowUuid,
                                deploymentMode);
                        }
                        return deploymentMode;
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Error retrieving deployment mode for workflow UUID: {{{nameof(workflowUuid)}}}", workflowUuid);
                return string.Empty;
            }
        }
    }
}
