/*
 * Pairs a device setting name with its value, both kept as strings.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public class AwmdmsdkResponse
    {
        public string DeviceSetting { get; set; }
        public string SettingValue { get; set; }
    }
}
