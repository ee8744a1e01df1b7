/*
 * One named registry policy, identified by UUID, with its list of registry settings.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class LocalGroupRegistryPolicy
    {
        public string PolicyName { get; set; }
        public string PolicyUuid { get; set; }
        public List<RegistrySetting> RegistrySetting { get; set; }
    }
}
