using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.Hub.DeviceManagementResources.LookUpValue
{
    /// <summary>
    /// Gives lookup values by name, refreshing them from the server.
    /// </summary>
    public interface ILookUpValueHandler
    {
        Task<IReadOnlyDictionary<string, string>> GetLookUpValueAsync(IList<string> lookups);

        Task<IReadOnlyDictionary<string, string>> UpdateLookUpValuesAsync();
    }
}
