/*
 * Advanced audit setting. Its constructor fixes the type tag to AdvancedAudit, the value the
 * GpoSetting subtype converter reads to choose this class.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class GpoAdvancedAuditSetting : GpoSetting
    {
        public GpoAdvancedAuditSetting() : base(PolicyType.AdvancedAudit)
        {
        }

        [JsonProperty("machinePolicy")]
        public string MachinePolicy { get; set; }

        [JsonProperty("policyTarget")]
        public string PolicyTarget { get; set; }

        [JsonProperty("subCategory")]
        public string SubCategory { get; set; }

        /// <summary>
        /// Stored as a string here, while AuditSetting.SubCategoryGuid is a Guid, so copying
        /// between the two needs a parse.
        /// </summary>
        [JsonProperty("subCategoryGUID")]
        public string SubCategoryGUID { get; set; }

        [JsonProperty("inclusionSetting")]
        public string InclusionSetting { get; set; }

        [JsonProperty("exclusionSetting")]
        public string ExclusionSetting { get; set; }

        [JsonProperty("settingValue")]
        public int SettingValue { get; set; }
    }
}
