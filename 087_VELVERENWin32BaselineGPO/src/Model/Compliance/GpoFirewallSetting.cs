/*
 * Setting with the registry shape, tagged PolicyType.WindowsFirewall by its constructor so the
 * converter can pick this subtype.
 */
namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class GPOFirewallSetting : GPORegistrySetting
    {
        public GPOFirewallSetting() : base(PolicyType.WindowsFirewall) { }
    }
}
