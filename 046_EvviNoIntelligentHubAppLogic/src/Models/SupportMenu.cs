namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// Support Menu.
    /// </summary>
    public class SupportMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SupportMenu"/> class.
        /// </summary>
        public SupportMenu()
        {
            // Uses the Support menu item and the SupportPage view while reusing the
            // Support label and icons.
            this.LocalizationKey = "NavSupport/Content";
            this.Tag = ExperienceView.SupportPage.ToString();
            this.IsVisible = false;
            // Position 900 is the highest value, so this entry comes last.
            this.Position = 900;
            this.MenuName = MenuItems.Support;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/support.svg";
            this.ActiveIconPath = @"Assets\Navigation\support_Active.svg";
        }
    }
}
