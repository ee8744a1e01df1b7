/*
 * One named audit policy, identified by UUID, with its list of audit subcategory settings.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class LocalGroupAuditPolicy
    {
        public string PolicyName { get; set; }
        public string PolicyUuid { get; set; }
        public List<AuditSetting> AuditSettings { get; set; }
    }
}
