/*
 * Status of one workflow under one context identifier, with its last change time and a link back
 * to the workflow.
 */
using System;

namespace Provider
{
    public partial class WorkflowStatus
    {
        public string WorkflowUuid { get; set; }
        public string ContextIdentifier { get; set; }
        public string Status { get; set; }
        public System.DateTime LastModifiedOn { get; set; }
        public virtual Workflow Workflow { get; set; }
    }
}
