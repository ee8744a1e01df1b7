using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Mirrors IEntitlementDbService for MissingEntitlement records but takes List parameters.
    /// DeleteAllEntitlements and GetAllEntitlements are synchronous here too.
    /// </summary>
    public interface IMissingEntitlementDbService
    {
        /// <summary>
        /// Adds an entitlement to the Db.
        /// </summary>
        /// <param name="entitlement">An MissingEntitlement object.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> AddEntitlementAsync(MissingEntitlement entitlement);

        /// <summary>
        /// Bulk adds entitlements to the Db.
        /// </summary>
        /// <param name="entitlements">An IList list of MissingEntitlement.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> AddEntitlementsAsync(List<MissingEntitlement> entitlements);

        /// <summary>
        /// Deletes all Entitlements from the Db.
        /// </summary>
        void DeleteAllEntitlements();

        /// <summary>
        /// Deletes an entitlement from the Db.
        /// </summary>
        /// <param name="entitlement">An MissingEntitlement object.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> DeleteEntitlementAsync(MissingEntitlement entitlement);

        /// <summary>
        /// Bulk deletes entitlement from the Db.
        /// </summary>
        /// <param name="entitlements">An IList list of MissingEntitlement.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> DeleteEntitlementsAsync(List<MissingEntitlement> entitlements);

        /// <summary>
        /// Gets all Entitlements from the Db.
        /// </summary>
        /// <returns>A list of MissingEntitlement objects.</returns>
        List<MissingEntitlement> GetAllEntitlements();

        /// <summary>
        /// Saves or Updates entitlements from the Db.
        /// </summary>
        /// <param name="entitlements">An IList list of MissingEntitlement.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> SaveEntitlementsAsync(List<MissingEntitlement> entitlements);

        /// <summary>
        /// Updates an entitlement to the Db.
        /// </summary>
        /// <param name="entitlement">An MissingEntitlement object.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> UpdateEntitlementAsync(MissingEntitlement entitlement);

        /// <summary>
        /// Bulk updates entitlements to the Db.
        /// </summary>
        /// <param name="entitlements">An IList list of MissingEntitlement.</param>
        /// <returns>Task boolean status for the query operation.</returns>
        Task<bool> UpdateEntitlementsAsync(List<MissingEntitlement> entitlements);
    }
}
