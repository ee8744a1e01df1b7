using System;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using Newtonsoft.Json;

namespace EvviNo.WUA.DeviceSensor.Business
{
  /// <summary>
  /// Definition for Custom Query.
  /// </summary>
  public class SensorDefinition
  {
    /// <summary>
    /// Gets or sets the version uuid of the Query.
    /// </summary>
    [JsonProperty(PropertyName = "VersionUuid")]
    public Guid Uuid { get; set; }

    /// <summary>
    /// Gets or sets name of the query.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets description of the query.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets type of the query.
    /// </summary>
    public string QueryType { get; set; }

    /// <summary>
    /// Gets or sets the trigger type for the query to be evaluated in schedule or execution of event.
    /// </summary>
    public string TriggerType { get; set; }

    /// <summary>
    /// Gets or sets the intended execution context for the Sensor. Possible values are "System" or "Device"
    /// </summary>
    public string ExecutionContext { get; set; }

    /// <summary>
    /// Gets or sets the data-transfer-object used for deserializing query-definitions.
    /// </summary>
    public string ScriptData { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the <see cref="CustomQueryEvent"/>.
    /// </summary>
    public System.Collections.Generic.IEnumerable<string> EventTriggers { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the schedule.
    /// </summary>
    public string ScheduleTrigger { get; set; }

    /// <summary>
    /// Gets or sets the organization group id.
    /// </summary>
    public string OrganizationGroupUuid { get; set; }

    /// <summary>
    /// Gets or sets the query response type.
    /// </summary>
    public string QueryResponseType { get; set; }

    /// <summary>
    /// Gets or sets the identifier used for this sensor. We did not choose UUID since this sensor is still
    /// to be considered, without so much architectural change, an "attribute" instead of an explicit sensor.
    /// </summary>
    [JsonProperty(PropertyName = "Uuid")]
    public string SensorUuid { get; set; }

    /// <summary>
    /// Gets or sets a value indicating the architecture on which the sensor query should be executed. Default is Native.
    /// </summary>
    public string ExecutionArchitecture { get; set; } = VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionArchitecture.Native.ToString();
  }
}
