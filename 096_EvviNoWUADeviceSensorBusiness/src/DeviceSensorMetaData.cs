using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace EvviNo.WUA.DeviceSensor.Business
{
  /// <summary>
  /// Represents definition for Device Queries.
  /// </summary>
  public class DeviceSensorMetaData
  {
    /// <summary>
    /// Gets or sets the version identifier of a device sensor.
    /// </summary>
    [JsonProperty(PropertyName = "versionuuid")]
    public Guid VersionUUID { get; set; }

    /// <summary>
    /// Reference of the device sensors to work with.
    /// </summary>
    [JsonProperty(PropertyName = "links")]
    public List<Link> Links { get; set; }

    /// <summary>
    /// Type of trigger available for a device sensor. Schedule If set as a string "Schedule" else Event.
    /// </summary>
    [JsonProperty(PropertyName = "triggertype")]
    public string TriggerType { get; set; }

    /// <summary>
    /// Gets or sets the <see cref="CustomQueryEvent"/> to evaluate.
    /// </summary>
    [JsonProperty(PropertyName = "eventtriggers")]
    public IEnumerable<string> EventTriggers { get; set; }
  }

  /// <summary>
  /// Represents the link containing command to be executed.
  /// </summary>
  public class Link
  {
    /// <summary>
    /// Link rel for the command.
    /// </summary>
    [JsonProperty(PropertyName = "rel")]
    public string Rel { get; set; }
    
    /// <summary>
    /// The command to execute.
    /// </summary>
    [JsonProperty(PropertyName = "href")]
    public string Href { get; set; }

    /// <summary>
    /// Gets or sets an optional argument to the command specified for Href.
    /// </summary>
    [JsonProperty(PropertyName = "title")]
    public string Title { get; set; }
  }
}
