/*
 * Records which Action a workflow takes on a resource, under an integer Id.
 */
using System;

namespace Core.Model
{
    public class WorkflowResourceActionModel
    {
        public int Id { get; set; }
        public string WorkflowUuid { get; set; }

        public string ResourceUuid { get; set; }

        public string Action { get; set; }
    }
}
