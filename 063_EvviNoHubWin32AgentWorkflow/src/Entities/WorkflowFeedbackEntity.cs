/*
 * A plain data holder for one feedback record about a workflow step. It carries identifiers, an
 * ActionStatus, text fields, an uninstall flag, a timeout and a string metadata map. It has no
 * logic and no JSON attributes.
 */
using LanvaRen.UEM.DesiredStateManagement.Messaging.Contracts.Enums;

using System;
using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class WorkflowFeedbackEntity
    {
        public Guid ResourceUuid { get; set; }

        public ActionStatus ActionStatus { get; set; }

        public string StepName { get; set; }

        public Guid WorkflowUuid { get; set; }

        public Guid ContextIdentifier { get; set; }

        public string Description { get; set; }

        public bool IsUninstallAction { get; set; }

        public Guid CorrelationId { get; set; }

        /// <summary>
        /// No range is enforced, so zero or negative values are accepted as set.
        /// </summary>
        public int TimeOutSeconds { get; set; }

        public string AdditionalInfo { get; set; }
        
        public IDictionary<string, string> Metadata { get; set; }
    }
}
