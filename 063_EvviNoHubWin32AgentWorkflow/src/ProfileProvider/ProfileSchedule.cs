/*
 * Holds the data for one scheduled profile step. It carries the workflow, context, step and
 * correlation identifiers required by IWorkflowStepScheduleMessage, plus the profile UUID, the
 * expected version string, and whether the step removes the profile rather than installs it.
 * ProfileStatusMonitor stores it as a JSON body and later reads it back as this type to decide
 * whether the step is done.
 */
using LanvaRen.UEM.WorkflowEngine.Interfaces;
using System;

namespace EvviNo.Hub.Win32Agent.Workflow.ProfileProvider
{
    public class ProfileSchedule : IWorkflowStepScheduleMessage
    {
        public ProfileSchedule(Guid workflowUuid, Guid contextIdentifier, string stepName, string profileUuid, string version, Guid correlationId, bool isUninstallAction)
        {
            this.WorkflowUuid = workflowUuid;
            this.ContextIdentifier = contextIdentifier;
            this.StepName = stepName;
            this.ProfileUuid = profileUuid;
            this.Version = version;
            this.CorrelationId = correlationId;
            this.IsUninstallAction = isUninstallAction;
        }

        public Guid WorkflowUuid { get; set; }

        public Guid ContextIdentifier { get; set; }

        public string StepName { get; set; }

        public Guid CorrelationId { get; set; }

        public string ProfileUuid { get; set; }

        public string Version { get; set; }

        public bool IsUninstallAction { get; set; }
    }
}
