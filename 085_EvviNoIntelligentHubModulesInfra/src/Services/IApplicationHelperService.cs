using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi.Apps;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// This interface contains methods that are used to fetch data from app repository.
    /// </summary>
    public interface IApplicationHelperService
    {
        /// <summary>
        /// This method checks if the app with productCode(bundle id) is installed for user or system
        /// and returns the application
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        Task<ApplicationData> GetUserOrSystemApplicationAsync(string productCode);

        /// <summary>
        /// This method returns the list of all the Apps available in the AppRepository
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<ApplicationData>> GetAllAppsAsync();
    }
}
