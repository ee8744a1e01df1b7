namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Describes the menu items available for EvviNo.
    /// </summary>
    public enum MenuItems
    {
        /// <summary>
        /// Represents no menu item.
        /// </summary>
        None = 0,

        /// <summary>
        /// Represents the gallium home menu item.
        /// </summary>
        Home,

        /// <summary>
        /// Represents the gallium AppCatalog menu item.
        /// </summary>
        GbAppCatalog,

        /// <summary>
        /// Represents the AppCatalog menu item.
        /// </summary>
        AppCatalog,

        /// <summary>
        /// Represents the gallium Notifications menu item.
        /// </summary>
        GbNotifications,

        /// <summary>
        /// Represents the Notifications menu item.
        /// </summary>
        Notifications,

        /// <summary>
        /// Represents the gallium People menu item.
        /// </summary>
        GbPeople,

        /// <summary>
        /// Represents the Gallium Favorites menu item.
        /// </summary>
        GbFavorites,

        /// <summary>
        /// Represents the Favorites menu item.
        /// </summary>
        Favorites,

        /// <summary>
        /// Represents the People menu item.
        /// </summary>
        People,

        /// <summary>
        /// Represents the gallium support menu item.
        /// </summary>
        GbSupport,

        /// <summary>
        /// Represents the support menu item.
        /// </summary>
        Support,

        /// <summary>
        /// Represents the account menu item.
        /// </summary>
        Account,

        /// <summary>
        /// Represents the tenant's custom tab (no number settled by the code: next free one).
        /// </summary>
        Tabs = 13,
    }
}
