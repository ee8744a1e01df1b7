/*
 * A schedule message for an application step; it adds no members of its own and passes all nine
 * constructor arguments, by position, to the shared base.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider
{
    public class ApplicationSchedule : BaseApplicationSchedule
    {
        public ApplicationSchedule(Guid workflowUuid, Guid contextIdentifier, string stepName, string productCode, Guid correlationId, string version, string packageIdentifier, bool isConflictResolved, StepExecutionInfo stepExecutionInfo)
            : base(workflowUuid, contextIdentifier, stepName, productCode, correlationId, version, packageIdentifier, isConflictResolved, stepExecutionInfo)
        {
        }
    }
}
