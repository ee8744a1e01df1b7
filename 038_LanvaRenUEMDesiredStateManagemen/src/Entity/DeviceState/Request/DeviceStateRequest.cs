/*
 * Lists device uuids, channel uuids and schema names for a device state query; Newtonsoft.Json
 * serializes them under snake_case keys.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState.Request
{
    public class DeviceStateRequest
    {
        [JsonProperty( "device_uuids" )]
        public IReadOnlyList<Guid> DeviceUuids { get; set; }
        [JsonProperty( "channel_uuids" )]
        public IReadOnlyList<Guid> ChannelUuids { get; set; }
        [JsonProperty( "device_schemas" )]
        public IReadOnlyList<string> DeviceSchemas { get; set; }
    }
}
