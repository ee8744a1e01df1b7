/*
 * Input for the device-details step, holding an integer owner id, an asset tag and the device
 * model.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateDeviceDetailsInput : StepInput
    {
        public int OwnerId { get; set; }
        public string AssetTag { get; set; }
        public string DeviceModel { get; set; }
    }
}
