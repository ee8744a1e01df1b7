using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;

[DataContract]
public class EntitlementResource
{
    /// <summary>
    /// Gets or sets the resource uuid.
    /// </summary>
    /// <value>The resource uuid.</value>
    [DataMember]
    [Required]
    [JsonProperty("uuid")]
    public Guid ResourceUuid { get; set; }

    /// <summary>
    /// Gets or sets the assignment status.
    /// </summary>
    [DataMember(Name = "assignment_status")]
    public AssignmentStatus AssignmentStatus { get; set; }

    /// <summary>
    /// Gets or sets the sub resources.
    /// </summary>
    [DataMember(Name = "sub_resources")]
    public List<SubResource> SubResources { get; set; }

    /// <summary>
    /// Gets or sets the properties.
    /// </summary>
    /// <value>The properties.</value>
    [DataMember]
    [JsonProperty("properties")]
    public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
}
