namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// Gb Favorites Menu.
    /// </summary>
    public class GbFavoritesMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GbFavoritesMenu"/> class.
        /// </summary>
        public GbFavoritesMenu()
        {
            // Favorites entry starts hidden. Position 150 places it after Home (100) and before
            // People (400) when entries are ordered by this value.
            this.LocalizationKey = "NavFavorites/Content";
            this.Tag = ExperienceView.GbFavoritesPage.ToString();
            this.IsVisible = false;
            this.Position = 150;
            this.MenuName = MenuItems.GbFavorites;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/favorites.svg";
            // The inactive icon uses an ms-appx URI while the active icon is a relative path, so
            // whatever loads these must accept both forms.
            this.ActiveIconPath = @"Assets\Navigation\favorites_Active.svg";
        }
    }
}
