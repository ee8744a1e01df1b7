/*
 * Setting with the registry shape whose type tag the constructor fixes to PolicyType.AdmX.
 */
namespace VELVEREN.Win32.BaselineGPO.Model.Compliance
{
    public class GpoAdmxSetting : GPORegistrySetting
    {
        public GpoAdmxSetting() : base(PolicyType.AdmX)
        {
        }
    }
}
