using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models
{
    /// <summary>
    /// The Favorites menu.
    /// </summary>
    public class FavoritesMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FavoritesMenu"/> class.
        /// </summary>
        public FavoritesMenu()
        {
            this.LocalizationKey = "NavFavorites/Content";
            this.Tag = ExperienceView.FavoritesPage.ToString();
            this.IsVisible = false;
            // Favorites sits first of these menus at 175; it starts hidden and must be made
            // visible elsewhere.
            this.Position = 175;
            this.MenuName = MenuItems.Favorites;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/favorites.svg";
            // Like the other menus, the active icon uses a relative path rather than an ms-appx
            // URI.
            this.ActiveIconPath = "Assets\\Navigation\\favorites_Active.svg";
        }
    }
}
