/*
 * One named security section, with a Keys map that links each key name to its expected and actual
 * values.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class SecurityPolicySection
    {
        public string Name { get; set; }

        public string PolicyUuid { get; set; }

        public Dictionary<string, IniValue> Keys { get; set; }
    }
}
