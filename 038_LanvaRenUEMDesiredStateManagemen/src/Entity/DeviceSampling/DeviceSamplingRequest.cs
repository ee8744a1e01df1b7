/*
 * Combines the core and activity attribute groups with a device type string into one sampling
 * request body.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceSampling
{
    public class DeviceSamplingRequest
    {
        public CoreAttribute CoreAttribute { get; set; }
        public DeviceActivityAttribute DeviceActivityAttribute { get; set; }
        public string DeviceType { get; set; }
    }
}
