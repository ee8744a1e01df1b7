using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;

namespace Core.Provider
{
    /// <summary>
    /// Provider for <see cref="LookUpValueModel"/>
    /// </summary>
    public interface ILookUpValueProvider
    {
        /// <summary>
        /// Save lookup value
        /// </summary>
        /// <param name="lookUp">Instance of <see cref="LookUpValueModel"/></param>
        /// <returns>True if saved</returns>
        Task<bool> SaveLookUpValueAsync(LookUpValueModel lookUp);

        /// <summary>
        /// Convenience method to save many instances in one call
        /// </summary>
        /// <param name="lookupValues">Instance of <see cref="LookUpValueModel"/></param>
        /// <returns>Returns number of entries saved</returns>
        Task<int> SaveLookUpValueAsync(ICollection<LookUpValueModel> lookupValues);

        /// <summary>
        /// Delete Look Up values
        /// </summary>
        /// <param name="name">Name of the lookup</param>
        /// <returns>Returns number of entries deleted</returns>
        Task<int> DeleteLookUpValueAsync(string name);

        /// <summary>
        /// Get value for specified lookup name
        /// </summary>
        /// <param name="name">Lookup name</param>
        /// <returns>Value if exists, else null</returns>
        Task<string> GetLookUpValueAsync(string name);

        /// <summary>
        /// Get value for the specified lookup names
        /// Lookup names not found will be ignored
        /// </summary>
        /// <param name="names">Lookup names to read</param>
        /// <returns>List of lookup names and their values</returns>
        Task<Dictionary<string, string>> GetAllLookupsAsync(ICollection<string> names);
    }
}
