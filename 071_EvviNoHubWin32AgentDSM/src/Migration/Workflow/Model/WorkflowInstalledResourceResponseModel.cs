/*
 * Wraps the list of workflow-installed resources under the workflow_installed_resources key of a
 * response payload.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.DSM.Migration.Workflow.Model;

[DataContract]
public class WorkflowInstalledResourceResponseModel
{
    [DataMember(Name = "workflow_installed_resources")]
    public List<WorkflowInstalledResourceModel> WorkflowInstalledResources { get; set; }
}
