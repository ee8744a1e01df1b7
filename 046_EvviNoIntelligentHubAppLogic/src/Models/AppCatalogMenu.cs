using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models
{
    /// <summary>
    /// AppCatlog menu.
    /// </summary>
    public class AppCatalogMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AppCatalogMenu"/> class.
        /// </summary>
        public AppCatalogMenu()
        {
            // Shares its localization key and icons with GbAppCatalogMenu, but uses a different
            // tag, menu name and position.
            this.LocalizationKey = "NavAppCatalog/Content";
            this.Tag = ExperienceView.AppCatalogPage.ToString();
            this.IsVisible = false;
            this.Position = 300;
            this.MenuName = MenuItems.AppCatalog;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/apps.svg";
            // The active icon is a relative path with backslashes, while the inactive one uses an
            // ms-appx URI.
            this.ActiveIconPath = "Assets\\Navigation\\apps_Active.svg";
        }
    }
}
