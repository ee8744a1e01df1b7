using System;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    public class ScriptExecutorParameters
    {
        // Identifier of script to execute
        public Guid ScriptUuid { get; set; }

        // Version identifier pointing to the script content we want to execute.
        public Guid VersionUuid { get; set; }

        // Type of script
        public string ResourceType { get; set; }

        // Whether to process launch or remediate script
        public string ActionType { get; set; }
    }
}
