/*
 * Carries a search query and its entitlement tile results for binding; only the results property
 * raises change notifications, so setting SearchText alone does not notify a bound view.
 */
namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using System.Collections.ObjectModel;
    using Microsoft.Toolkit.Mvvm.ComponentModel;
    using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

    /// <summary>
    /// SearchParameters.
    /// </summary>
    public class SearchParameters : ObservableObject
    {
        private ObservableCollection<EntitlementTile> entitlementSearchResults;

        /// <summary>
        /// Gets or sets SearchText.
        /// </summary>
        public string SearchText { get; set; }

        /// <summary>
        /// Gets or sets EntitlementSearchResults.
        /// </summary>
        public ObservableCollection<EntitlementTile> EntitlementSearchResults
        {
            get
            {
                return this.entitlementSearchResults;
            }

            set
            {
                // SetProperty raises PropertyChanged only when a different collection instance is
                // assigned; adding or removing tiles is reported by the collection itself.
                this.SetProperty(ref this.entitlementSearchResults, value);
            }
        }
    }
}
