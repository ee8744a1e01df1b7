/*
 * Shape of the OS update segment: a list of per-update statuses under os_updates.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviNo.Hub.DeviceState.OsUpdate
{
    public class DeviceStateOsUpdateSegmentEntity
    {
        [JsonProperty("os_updates")]
        public List<OsUpdateStatus> OsUpdateStatus { get; set; }
    }
}
