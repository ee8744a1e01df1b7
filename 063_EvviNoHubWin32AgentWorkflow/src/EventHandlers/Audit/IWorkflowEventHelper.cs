using System;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.Audit
{
    /// <summary>
    /// Interface for Workflow Event Helper Class.
    /// </summary>
    public interface IWorkflowEventHelper
    {
        /// <summary>
        /// Returns deploymentMode from deploymentMode string.
        /// </summary>
        /// <param name="workflowUuid">The Workflow Uuid guid.</param>
        /// <returns> Returns deployMode as string from the entitlement.json.</returns>
        string GetDeploymentMode(Guid workflowUuid);
    }
}
