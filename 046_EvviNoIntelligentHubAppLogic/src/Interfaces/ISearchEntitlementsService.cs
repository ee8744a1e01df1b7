using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Interface for <see cref="SearchEntitlementsService"/>
    /// </summary>
    public interface ISearchEntitlementsService
    {
        /// <summary>
        /// Returns entitlements filtered based on the string typed in the search box.
        /// </summary>
        /// <param name="searchText">Search text that includes the characters typed in the search box till now.</param>
        /// <returns>Observable collection of all entitlements matching the criteria.</returns>
        Task<ObservableCollection<object>> GetSearchResultsAsync(string searchText);
    }
}
