using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Provider
{
    /// <summary>
    /// Define functions to access the App Dependency data
    /// </summary>
    public interface IAppDependencyProvider
    {
        /// <summary>
        /// Adds the whole list in one call.
        /// </summary>
        Task<bool> AddAppDependenciesAsync(List<AppDependencyModel> appDependencies);

        Task<List<AppDependencyModel>> GetAllDependenciesAsync();

        /// <summary>
        /// Removes dependencies for the given application ids.
        /// </summary>
        Task<bool> DeleteAppDependenciesAsync(List<string> applicationIds);
    }
}
