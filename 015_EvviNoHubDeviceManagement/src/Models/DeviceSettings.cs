/*
 * Plain data holder with four settable string properties, each null until a caller assigns it.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    public class DeviceSettings
    {
        public string HostName { get; set; }
        public string DeviceId { get; set; }
        public string UserUuid { get; set; }
        public string UserSid { get; set; }

        public DeviceSettings()
        {

        }
    }
}
