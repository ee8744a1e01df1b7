using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.LookUpValue
{
    /// <summary>
    /// Fetches the device's lookup values from the server.
    /// </summary>
    public interface ILookUpQueryProvider
    {
        Task<IReadOnlyDictionary<string, string>> GetLookUpValuesAsync();
    }
}
