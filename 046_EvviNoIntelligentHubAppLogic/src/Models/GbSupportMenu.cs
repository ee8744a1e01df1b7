namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// Gb Support Menu.
    /// </summary>
    public class GbSupportMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GbSupportMenu"/> class.
        /// </summary>
        public GbSupportMenu()
        {
            // Shares its localization key and icons with SupportMenu but targets the GbSupportPage
            // view with the GbSupport menu item.
            this.LocalizationKey = "NavSupport/Content";
            this.Tag = ExperienceView.GbSupportPage.ToString();
            this.IsVisible = false;
            // Position 800 keeps this just ahead of SupportMenu (900).
            this.Position = 800;
            this.MenuName = MenuItems.GbSupport;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/support.svg";
            this.ActiveIconPath = @"Assets\Navigation\support_Active.svg";
        }
    }
}
