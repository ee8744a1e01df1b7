/*
 * Describes one resource installed through a workflow, serialized with snake_case DataContract
 * member names.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Win32Agent.DSM.Migration.Workflow.Model;

[DataContract]
public class WorkflowInstalledResourceModel
{
    [DataMember(Name = "resource_type")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ResourceType ResourceType { get; set; }

    [DataMember(Name = "resource_uuid")]
    public Guid ResourceUuid { get; set; }

    [DataMember(Name = "version")]
    public string Version { get; set; }

    [DataMember(Name = "target")]
    public string Target { get; set; }

    /// <summary>
    /// Stays null when the payload has no metadata field.
    /// </summary>
    [DataMember(Name = "metadata")]
    public Dictionary<string, string> Metadata { get; set; }
}
