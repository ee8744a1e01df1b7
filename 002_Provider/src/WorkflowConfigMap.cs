/*
 * Row linking a workflow uuid to a config bundle uuid.
 */
namespace Provider
{
    public class WorkflowConfigMap
    {
        public long ConfigMapId { get; set; }
        public string WorkflowUuid { get; set; }
        public string ConfigBundleUuid { get; set; }
    }
}
