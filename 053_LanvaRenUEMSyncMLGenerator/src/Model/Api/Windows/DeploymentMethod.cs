/*
 * Windows deployment method read from snake_case JSON: target architecture, SKU and licence
 * content, install context and mode, the install, uninstall and detect command blocks, a detection
 * condition string, a blob reference and Office configuration data.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.SyncML.Generator.Model.Api.Windows
{
    public class DeploymentMethod
    {
        [JsonProperty("architecture")]
        public string Architecture { get; set; }

        /// <summary>
        /// Read and written as the enum member name through StringEnumConverter, unlike
        /// InstallMode, which stays a plain integer.
        /// </summary>
        [JsonProperty("sku_type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public SkuType SkuType { get; set; }

        [JsonProperty("license_content")]
        public string LicenseContent { get; set; }

        [JsonProperty("install_context")]
        public string InstallContext { get; set; }

        [JsonProperty("install")]
        public Install Install { get; set; }

        [JsonProperty("uninstall")]
        public UnInstall UnInstall { get; set; }

        [JsonProperty("detect")]
        public Detect Detect { get; set; }

        [JsonProperty("detect_condition")]
        public string DetectCondition { get; set; }

        [JsonProperty("install_mode")]
        public int InstallMode { get; set; }

        [JsonProperty("blob_uuid")]
        public string BlobUuid { get; set; }

        [JsonProperty("office_app_config_data")]
        public string OfficeAppConfigData { get; set; }
    }
}
