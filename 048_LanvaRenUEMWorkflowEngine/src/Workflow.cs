using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine
{
    public class Workflow
    {
        /// <summary>
        /// Gets or sets workflowName Value
        /// </summary>
        public string WorkflowName { get; set; }

        /// <summary>
        /// Gets or sets workflowUuid Value
        /// </summary>
        public Guid WorkflowUuid { get; set; }

        /// <summary>
        /// Gets or sets schemaVersion Value
        /// </summary>
        public string SchemaVersion { get; set; }

        /// <summary>
        /// Gets or sets version Value
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets comment Value
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets startAt Value
        /// </summary>
        public Guid StartAt { get; set; }

        /// <summary>
        /// Gets or sets type Value
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets the list of steps
        /// </summary>
        public IReadOnlyList<WorkflowStep> Steps { get; set; } = new List<WorkflowStep>();
    }
}
