/*
 * Compliance report for one baseline, grouping registry, audit and security policy results, with
 * the GPO result metadata kept in ReportMetadata.
 */
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class BaselineReport
    {
        public Guid BaselineUuid { get; set; }
        public int Id { get; set; }
        public List<LocalGroupRegistryPolicy> LocalGroupRegistryPolicies { get; set; }

        public List<LocalGroupAuditPolicy> LocalGroupAuditPolicies { get; set; }

        public LocalGroupSecurityPolicy LocalGroupSecurityPolicy { get; set; }

        public GpoResult ReportMetadata { get; set; }
    }
}
