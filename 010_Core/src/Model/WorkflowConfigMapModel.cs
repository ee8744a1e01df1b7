/*
 * Links a workflow uuid to a config bundle uuid under a long LiteDB key.
 */
using LiteDB;

namespace Core.Model
{
    public class WorkflowConfigMapModel
    {
        [BsonId]
        public long ConfigMapId { get; set; }

        public string WorkflowUuid { get; set; }

        public string ConfigBundleUuid { get; set; }
    }
}
