namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Types of views used for gallium and legacy implementations.
    /// </summary>
    public enum ExperienceView
    {
        /// <summary>
        /// Gallium Home page type.
        /// </summary>
        HomePage = 0,

        /// <summary>
        /// Gallium AppCatalog page type.
        /// </summary>
        GbAppCatalogPage = 1,

        /// <summary>
        /// App Catalog page type.
        /// </summary>
        AppCatalogPage = 2,

        /// <summary>
        /// Gallium Favorites page type.
        /// </summary>
        GbFavoritesPage = 3,

        /// <summary>
        /// Favorites page type.
        /// </summary>
        FavoritesPage = 4,

        /// <summary>
        /// Gallium People page type.
        /// </summary>
        GbPeoplePage = 5,

        /// <summary>
        /// People page type.
        /// </summary>
        PeoplePage = 6,

        /// <summary>
        /// Gallium Notifications page type.
        /// </summary>
        GbNotificationsPage = 7,

        /// <summary>
        /// Notifications page type.
        /// </summary>
        NotificationsPage = 8,

        /// <summary>
        /// Gallium Support page type.
        /// </summary>
        GbSupportPage = 9,

        /// <summary>
        /// Support page type.
        /// </summary>
        SupportPage = 10,

        /// <summary>
        /// AccountsPage page type.
        /// </summary>
        AccountsPage = 11,

        /// <summary>
        /// The page shown while Greenbox is disabled.
        /// </summary>
        GreenboxDisabledPage = 12,
    }
}
