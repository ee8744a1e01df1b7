/*
 * Wraps a single string identifier of a payload on a device.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel
{
    public class PayloadIdentifierOnDeviceEntity
    {
        public string PayloadIdentifierOnDevice { get; set; }
    }
}
