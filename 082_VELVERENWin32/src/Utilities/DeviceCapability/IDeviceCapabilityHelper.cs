/*
 * Declares two asynchronous calls that each return device capabilities as a byte array.
 */
namespace VELVEREN.Win32.Utilities.DeviceCapability
{
    using System.Threading.Tasks;

    public interface IDeviceCapabilityHelper
    {
        Task<byte[]> GetCapabilitiesAsync();

        Task<byte[]> GetDeviceCapabilityBytesAsync();
    }
}
