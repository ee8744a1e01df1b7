/*
 * Holds a device setting name and its value, both as strings.
 */
using Newtonsoft.Json;

namespace VELVEREN.Win32.Agent.Entity.EnrollmentStatus
{
    public class StatusResponse
    {
        public string DeviceSetting { get; set; }
        public string SettingValue { get; set; }
    }
}
