/*
 * Setting with the registry shape, tagged PolicyType.WindowsService by its constructor.
 */
namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class GPOWindowsServiceSetting : GPORegistrySetting
    {
        public GPOWindowsServiceSetting() : base(PolicyType.WindowsService) { }
    }
}
