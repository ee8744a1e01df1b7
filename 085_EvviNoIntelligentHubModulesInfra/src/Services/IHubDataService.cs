using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// basic hub data service just to round out the repository pattern implementation
    /// supports basic get operations
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public interface IHubDataService<T>
    {
        /// <summary>
        /// Gets one item by id.
        /// </summary>
        Task<T> Get(string id);
        Task<List<T>> GetAll();
    }
}
