namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Enum to represent sort order options.
    /// </summary>
    public enum SortOrder
    {
        /// <summary>
        /// No sorting specified.
        /// </summary>
        None,

        /// <summary>
        /// Ascending sort order.
        /// </summary>
        Ascending,

        /// <summary>
        /// Descending sort order.
        /// </summary>
        Descending,

        /// <summary>
        /// Size sort order.
        /// </summary>
        Size,

        /// <summary>
        /// Recetly Added sort order.
        /// </summary>
        RecentlyAdded,

        /// <summary>
        /// Custom sort order.
        /// </summary>
        Custom,

        // Other spellings of the orders above, used by the callers.
        SortAscending = Ascending,
        SortDescending = Descending,
        SortBySize = Size,
        SortByDateAdded = RecentlyAdded,
        SortCustom = Custom,
    }
}
