using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Storage for catalog entitlements. All members are asynchronous except DeleteAllEntitlements
    /// and GetAllEntitlements, which block the calling thread.
    /// </summary>
    public interface IEntitlementDbService
    {
        /// <summary>
        /// Adds an entitlement to the Db.
        /// </summary>
        /// <param name="entitlement">An Entitlement object.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> AddEntitlementAsync(Entitlement entitlement);

        /// <summary>
        /// Bulk adds entitlements to the Db.
        /// </summary>
        /// <param name="entitlements">An IEnumerable list of entitlements.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> AddEntitlementsAsync(IEnumerable<Entitlement> entitlements);

        /// <summary>
        /// Deletes all Entitlements from the Db.
        /// </summary>
        void DeleteAllEntitlements();

        /// <summary>
        /// Deletes an entitlement from the Db.
        /// </summary>
        /// <param name="entitlement">An Entitlement object.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> DeleteEntitlementAsync(Entitlement entitlement);

        /// <summary>
        /// Bulk deletes entitlement from the Db.
        /// </summary>
        /// <param name="entitlements">An IEnumerable list of entitlements.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> DeleteEntitlementsAsync(IEnumerable<Entitlement> entitlements);

        /// <summary>
        /// Gets all Entitlements from the Db.
        /// </summary>
        /// <returns>A list of Entitlement objects.</returns>
        List<Entitlement> GetAllEntitlements();

        /// <summary>
        /// Saves or Updates entitlements from the Db.
        /// </summary>
        /// <param name="entitlements">An IEnumerable list of entitlements.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> SaveEntitlementsAsync(IEnumerable<Entitlement> entitlements);

        /// <summary>
        /// Updates an entitlement to the Db.
        /// </summary>
        /// <param name="entitlement">An Entitlement object.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> UpdateEntitlementAsync(Entitlement entitlement);

        /// <summary>
        /// Bulk updates entitlements to the Db.
        /// </summary>
        /// <param name="entitlements">An IEnumerable list of entitlements.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> UpdateEntitlementsAsync(IEnumerable<Entitlement> entitlements);
    }
}
