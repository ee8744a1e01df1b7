/*
 * One audit subcategory entry that holds both its actual value and its baseline value for
 * comparison.
 */
using System;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class AuditSetting
    {
        public string PolicyTarget { get; set; }
        public string SubCategory { get; set; }
        public Guid SubCategoryGuid { get; set; }

        public string InclusionSetting { get; set; }

        public string ActualValue { get; set; }

        public string BaselineValue { get; set; }
        /// <summary>
        /// Read-only alias: it always returns BaselineValue, so changing BaselineValue changes this
        /// too.
        /// </summary>
        public string ExpectedValue { get => BaselineValue; }

        public string ExclusionSetting { get; set; }
    }
}
