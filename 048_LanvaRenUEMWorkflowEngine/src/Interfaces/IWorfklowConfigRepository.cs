/*
 * Declares synchronous storage of workflow configs keyed by workflow UUID.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Interfaces
{
    public interface IWorfklowConfigRepository
    {
        WorkflowConfig LoadWorkflowConfig(Guid workflowUuid);

        /// <summary>
        /// TriggerType.None is the filter value used when no trigger type is given.
        /// </summary>
        IEnumerable<WorkflowConfig> LoadAllConfig(TriggerType triggerType = TriggerType.None);

        bool SaveWorkflowConfig(WorkflowConfig workflowConfig);

        bool DeleteWorkflowConfig(Guid workflowUuid);
    }
}
