using System.Collections.Generic;

namespace EvviNo.Hub.DeviceManagementResources.DeviceDetails
{
    /// <summary>
    /// Gives the device's information as name and value pairs.
    /// </summary>
    public interface IDeviceDetailsProvider
    {
        IDictionary<string, object> GetDeviceInformation();
    }
}
