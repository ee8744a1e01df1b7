/*
 * Maps one script uuid to one workflow uuid.
 */
using System;
namespace Core.Model.Script
{
    public class ScriptWorkflowMapModel
    {
        public Guid ScriptUuid { get; set; }
        public Guid WorkflowUuid { get; set; }
    }
}
