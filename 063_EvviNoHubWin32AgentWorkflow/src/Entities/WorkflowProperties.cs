using System.Collections.Generic;

namespace EvviNo.Hub.Win32Agent.Workflow.Entities
{
    /// <summary>
    /// The properties the server sends with an entitled workflow, by name.
    /// </summary>
    public class WorkflowProperties : Dictionary<string, string>
    {
    }
}
