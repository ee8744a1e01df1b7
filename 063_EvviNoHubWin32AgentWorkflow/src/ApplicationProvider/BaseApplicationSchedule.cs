/*
 * Holds the details of one scheduled application step as a message that meets the workflow
 * engine's step schedule contract. The constructor copies each argument into a get-only property,
 * so the values cannot change after construction. Arguments are stored exactly as given, with no
 * null or format checks.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.ApplicationProvider
{
    public class BaseApplicationSchedule : IWorkflowStepScheduleMessage
    {
        /// <summary>
        /// The parameter order is shared with both derived schedule classes, which forward their
        /// arguments to this constructor by position.
        /// </summary>
        public BaseApplicationSchedule(Guid workflowUuid, Guid contextIdentifier, string stepName, string productCode, Guid correlationId, string version, string packageIdentifier, bool isConflictResolved, StepExecutionInfo stepExecutionInfo)
        {
            WorkflowUuid = workflowUuid;
            ContextIdentifier = contextIdentifier;
            StepName = stepName;
            ProductCode = productCode;
            CorrelationId = correlationId;
            Version = version;
            PackageIdentifier = packageIdentifier;
            IsConflictResolved = isConflictResolved;
            StepExecutionInfo = stepExecutionInfo;
        }

        public Guid WorkflowUuid { get; }

        public Guid ContextIdentifier { get; }

        public string StepName { get; }

        public string ProductCode { get; }

        public Guid CorrelationId { get; }

        public string Version { get; }

        public string PackageIdentifier { get; }

        public bool IsConflictResolved { get; }

        public StepExecutionInfo StepExecutionInfo { get; }
    }
}
