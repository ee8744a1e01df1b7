using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.WinUI.Collections;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Adapters;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.WinUI.Adapters
{
    /// <summary>
    /// AdvancedCollectionView class that implements the IVmAdvancedCollectionView interface
    /// to allow MVVM tools to access addition functionality that CollectionView adds.
    /// </summary>
    [ExcludeFromCodeCoverage(Justification = "The adapter does not have any code within it to be unit tested.")]
    public class VmAdvancedCollectionView : AdvancedCollectionView, IVmAdvancedCollectionView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VmAdvancedCollectionView" /> class.
        /// </summary>
        public VmAdvancedCollectionView() : base(new List<object>(), true)
        {
        }

        /// <summary>
        /// Gets or sets the source collection.
        /// </summary>
        IList IVmAdvancedCollectionView.Source
        {
            // The explicit interface implementation exposes the base Source to callers that only
            // know IVmAdvancedCollectionView.
            get
            {
                return base.Source;
            }

            set
            {
                base.Source = value;
            }
        }

        /// <summary>
        /// Set the SortOptions for the collection to give ability to sort by.
        /// </summary>
        /// <param name="sortOptions">SortOptions.</param>
        public void SetSortOptions(List<SortOption> sortOptions)
        {
            // Existing sorts are cleared so the new list replaces the previous sort rather than
            // adding to it. A null sortOptions throws on ForEach.
            this.SortDescriptions?.Clear();
            sortOptions.ForEach(sortModel =>
            {
                // List order is priority order: the first option is the primary sort key and later
                // ones break ties. Name must be a property name of the items.
                this.SortDescriptions.Add(new SortDescription(sortModel.Name,
                    sortModel.IsAscending ? SortDirection.Ascending : SortDirection.Descending));
            });
        }
    }
}
