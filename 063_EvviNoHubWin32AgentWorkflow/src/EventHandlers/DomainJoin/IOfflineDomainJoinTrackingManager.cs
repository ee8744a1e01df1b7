/*
 * Contract for tracking workflow feedback steps for offline domain join: add one step, remove all
 * steps, or read all tracked steps.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.EventHandlers.DomainJoin
{
    public interface IOfflineDomainJoinTrackingManager
    {
        bool AddForTracking(WorkflowFeedbackEntity workflowStep);

        bool RemoveAllTrackedSteps();

        IReadOnlyCollection<WorkflowFeedbackEntity> GetallTrackedSteps();
    }
}
