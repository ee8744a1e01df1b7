/*
 * Security policy result, split into a list of named sections.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class LocalGroupSecurityPolicy
    {
        public List<SecurityPolicySection> Sections { get; set; }
    }
}
