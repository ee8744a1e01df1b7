using System;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using System.Threading.Tasks;
using Category = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category;
using Customization = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Customization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Central catalog access. It is disposable, so the owner must dispose it when done.
    /// </summary>
    public interface IEntitlementService : IDisposable
    {
        /// <summary>
        /// Gets promotionType set.
        /// </summary>
        public PromotionType PromotionType { get; set; }

        /// <summary>
        /// Gets the entitlement and catalog latest data from server and updates database.
        /// </summary>
        /// <returns>Task.</returns>
        Task RefreshEntitlementDataAsync();

        /// <summary>
        /// Gets the entitlement and catalog latest data from server.
        /// </summary>
        /// <returns>Task.</returns>
        Task RefreshAllDataAsync();

        /// <summary>
        /// Gets the latest customisations from database which was fetched from gateway.
        /// </summary>
        Task<IEnumerable<Customization>> GetHubCustomizationsAsync();

        /// <summary>
        /// Gets if is categories is enabled.
        /// </summary>
        /// <returns>Boolean value.</returns>
        bool IsCategoriesEnabled();

        /// <summary>
        /// Gets the list of all entitlements.
        /// </summary>
        /// <returns>An IEnumerable list of entitlements.</returns>
        Task<IEnumerable<Entitlement>> GetEntitlementsAsync();

        /// <summary>
        /// Gets the latest categories from the database.
        /// </summary>
        /// <returns>An IEnumerable list of Category.</returns>
        Task<IEnumerable<Category>> GetHubCategoriesAsync();

        /// <summary>
        /// Gets the list of hub banners from the database.
        /// </summary>
        /// <returns>A list of hub banners.</returns>
        Task<IEnumerable<string>> GetHubPromotionsAsync();

        /// <summary>
        /// Gets the list of favorite entitlements.
        /// </summary>
        /// <returns>An IEnumerable list of entitlements.</returns>
        Task<IEnumerable<Entitlement>> GetFavoritedEntitlementsAsync();

        /// <summary>
        /// Gets the list of entitlements of a particular category.
        /// </summary>
        /// <param name="category">Category.</param>
        /// <returns>An IEnumerable list of entitlements.</returns>
        Task<IEnumerable<Entitlement>> GetEntitlementsForACategoryAsync(Category category);

        /// <summary>
        /// Gets the list of sorted entitlements of a particular category.
        /// </summary>
        /// <param name="category">The catalog data.</param>
        /// <param name="sortOrder">The sort order to sort the entitlements.</param>
        /// <returns>A list of sorted entitlements.</returns>
        Task<IEnumerable<Entitlement>> GetSortedEntitlementsForACategoryAsync(Category category, SortOrder sortOrder);

        /// <summary>
        /// Gets the entitlement based on appId.
        /// </summary>
        /// <param name="appId">The application Identifier.</param>
        /// <returns>The entitlement.</returns>
        Task<Entitlement> GetEntitlementAsync(string appId);

        /// <summary>
        /// Keyed by section name. Each value holds the entitlements shown in that section.
        /// </summary>
        Task<Dictionary<string, IEnumerable<Entitlement>>> GetSectionWiseEntitlementsAsync();

        /// <summary>
        /// Sets an explicit favourite state by app id, so repeated calls with the same value set
        /// the same state.
        /// </summary>
        Task<bool> ToggleFavoriteAsync(string appId, bool favorite);

        /// <summary>
        /// The sequence order defines the new favourite order.
        /// </summary>
        Task<bool> ReorderFavoriteEntitlementsAsync(IEnumerable<string> entitlementAppids);

        /// <summary>
        /// Raises an update event by default. Pass false for bulk updates that should not notify
        /// listeners.
        /// </summary>
        Task UpdateEntitlementsAsync(IEnumerable<Entitlement> entitlements, bool raiseUpdateEvent = true);

        /// <summary>
        /// Gets the list of sorted entitlements of a favorite section.
        /// </summary>
        /// <param name="sortOrder">The sort order to sort the entitlements.</param>
        /// <returns>A list of sorted favorite entitlements.</returns>
        Task<IEnumerable<Entitlement>> GetSortedFavoriteEntitlementsAsync(SortOrder sortOrder);
    }
}
