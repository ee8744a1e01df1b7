using System;
using System.Collections.Generic;

namespace Core.Model
{
    /// <summary>
    /// Ideally should be called as workflow statuses for resource, but since legacy model exists with similar name, 
    /// naming it differently to avoid confusion.
    /// </summary>
    public class WorkflowStepStatusesForResourceModel
    {
        /// <summary>
        /// All step statuses found for one resource.
        /// </summary>
        public Guid ResourceUuid { get; set; }

        /// <summary>
        /// Read-only, so consumers cannot change the set they receive.
        /// </summary>
        public IReadOnlyCollection<WorkflowStepStatusForResourceModel> StepStatuses { get; set; }
    }

    public class WorkflowStepStatusForResourceModel
    {
        public string WorkflowUuid { get; set; }

        public string StepName { get; set; }

        public string Status { get; set; }
    }
}
