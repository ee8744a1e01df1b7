/*
 * Describes one action's status change: the action key and name, the new and previous status, and
 * free-form string properties keyed by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.EventLog.V1;
[DataContract]
public class ActionStatusListenerV1Model
{
    [DataMember(Name = "action_uuid")]
    public Guid ActionUuid { get; set; }

    [DataMember(Name = "action")]
    public string? Action { get; set; }

    /// <summary>
    /// StringEnumConverter writes the enum member name rather than its number, here and for
    /// old_status.
    /// </summary>
    [DataMember(Name = "status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ActionStatus Status { get; set; }

    [DataMember(Name = "old_status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ActionStatus OldStatus { get; set; }

    [DataMember(Name = "properties")]
    public Dictionary<string, string?> Properties { get; set; } = new();
}
