/*
 * Reporting body with snake_case keys holding a partner type string and nested Google information.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.GoogleEv
{
    public class GoogleEvReportingEntity
    {
        [JsonProperty("partner_type")]
        public string PartnerType { get; set; }

        [JsonProperty("google_information")]
        public GoogleEvReportingInformationEntity GoogleInformation { get; set; }
    }
}
