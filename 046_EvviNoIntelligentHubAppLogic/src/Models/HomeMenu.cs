namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// The home menu view.
    /// </summary>
    public class HomeMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HomeMenu"/> class.
        /// </summary>
        public HomeMenu()
        {
            // The Home entry navigates to the HomePage view.
            this.LocalizationKey = "NavHome/Content";
            this.Tag = $"{ExperienceView.HomePage}";
            this.IsVisible = false;
            // Position 100 is the lowest of all entries, so Home comes first when entries are
            // ordered by position.
            this.Position = 100;
            this.MenuName = MenuItems.Home;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/home.svg";
            this.ActiveIconPath = @"Assets\Navigation\home_Active.svg";
        }
    }
}
