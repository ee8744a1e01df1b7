namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the type of content being promoted.
    /// </summary>
    public enum PromotionType
    {
        /// <summary>
        /// An application promotion.
        /// </summary>
        Apps = 0,

        /// <summary>
        /// A category promotion.
        /// </summary>
        Categories = 1
    }
}
