/*
 * MSI lookup contingency carrying an upgrade code, a product code, min and max version strings and
 * an optional CheckEquals flag; Type is always "MSIQuery".
 */
using Newtonsoft.Json;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class WindowsDataContingenciesMSIQuery : Property
    {
        [JsonProperty("upgrade_code")]
        public string UpgradeCode { get; set; }

        [JsonProperty("product_code")]
        public string ProductCode { get; set; }

        [JsonProperty("max_version")]
        public string MaxVersion { get; set; }

        [JsonProperty("min_version")]
        public string MinVersion { get; set; }

        [JsonProperty("check_equals")]
        public bool? CheckEquals { get; set; }

        public override string Type { get; } = "MSIQuery";
    }
}
