/*
 * Row recording an action string for one resource within a workflow.
 */
namespace Provider
{
    public class WorkflowResourceAction
    {
        public long Id { get; set; }
        public string WorkflowUuid { get; set; }
        public string ResourceUuid { get; set; }
        public string Action { get; set; }
    }
}
