// Stand-in for CommunityToolkit.WinUI's AdvancedCollectionView (not served): the members the Hub app
// calls, a source list and its sort descriptions; it keeps no sorted view of its own.
using System.Collections;
using System.Collections.Generic;

namespace CommunityToolkit.WinUI.Collections
{
    public class AdvancedCollectionView
    {
        public AdvancedCollectionView(IList source, bool isLiveShaping = false)
        {
            Source = source;
        }

        public IList Source { get; set; }

        public IList<SortDescription> SortDescriptions { get; } = new List<SortDescription>();
    }

    public enum SortDirection
    {
        Ascending,
        Descending
    }

    public class SortDescription
    {
        public SortDescription(string propertyName, SortDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; }

        public SortDirection Direction { get; }
    }
}
