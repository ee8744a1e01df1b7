namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the different types of Search.
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// Represents app search type.
        /// </summary>
        Apps = 0,

        /// <summary>
        /// Represents people search type.
        /// </summary>
        People = 1,
    }
}
