using System.Collections;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Adapters
{
    /// <summary>
    /// A sortable view over a list, as the view models see the UI's collection view.
    /// </summary>
    public interface IVmAdvancedCollectionView
    {
        /// <summary>
        /// The list the view shows.
        /// </summary>
        IList Source { get; set; }

        /// <summary>
        /// Replaces the sort: the first option is the primary key, later ones break ties.
        /// </summary>
        void SetSortOptions(List<SortOption> sortOptions);
    }
}
