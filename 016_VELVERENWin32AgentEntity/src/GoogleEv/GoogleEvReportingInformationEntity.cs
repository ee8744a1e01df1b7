/*
 * Lists partner device ids for Google EV reporting under the JSON key partner_device_ids.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.GoogleEv
{
    public class GoogleEvReportingInformationEntity
    {
        [JsonProperty("partner_device_ids")]
        public List<string> PartnerDeviceIds { get; set; }
    }
}
