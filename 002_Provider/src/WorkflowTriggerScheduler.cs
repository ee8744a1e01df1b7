/*
 * Row holding the last trigger time, as text, for a workflow trigger.
 */
namespace Provider
{
    public class WorkflowTriggerScheduler
    {
        public long Id { get; set; }
        public long WorkflowTriggerId { get; set; }
        public string LastTriggerTime { get; set; }
    }
}
