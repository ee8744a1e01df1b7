namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Represents the ordering of Apps.
    /// </summary>
    public enum AppDisplayOrder
    {
        /// <summary>
        /// No Value
        /// </summary>
        None = 0,

        /// <summary>
        /// List
        /// </summary>
        List = 1,

        /// <summary>
        /// Grid
        /// </summary>
        Grid = 2,

        /// <summary>
        /// The grid's name in the callers: the grid shows the apps in alphabetical order.
        /// </summary>
        Alphabetical = Grid
    }
}
