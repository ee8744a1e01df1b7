using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models
{
    /// <summary>
    /// AppCatlog menu.
    /// </summary>
    public class GbAppCatalogMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GbAppCatalogMenu"/> class.
        /// </summary>
        public GbAppCatalogMenu()
        {
            this.LocalizationKey = "NavAppCatalog/Content";
            // Uses the GbAppCatalogPage tag rather than AppCatalogPage, so it maps to a different view than
            // AppCatalogMenu.
            this.Tag = ExperienceView.GbAppCatalogPage.ToString();
            this.IsVisible = false;
            // Sits at 200, ahead of AppCatalogMenu's 300, and starts hidden.
            this.Position = 200;
            this.MenuName = MenuItems.GbAppCatalog;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/apps.svg";
            this.ActiveIconPath = "Assets\\Navigation\\apps_Active.svg";
        }
    }
}
