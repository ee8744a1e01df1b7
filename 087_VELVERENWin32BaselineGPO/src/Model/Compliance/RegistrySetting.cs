/*
 * One registry policy entry with its action; actual and expected values are string lists, so one
 * entry can hold several values.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class RegistrySetting
    {
        public string RegistryKey { get; set; }
        public string RegistryPolicy { get; set; }
        public GpoSettingActionType ActionType { get; set; }
        public List<string> ActualValue { get; set; }
        public List<string> ExpectedValue { get; set; }
    }
}
