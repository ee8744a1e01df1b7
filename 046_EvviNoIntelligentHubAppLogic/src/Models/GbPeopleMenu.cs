namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// GbPeopleMenu.
    /// </summary>
    public class GbPeopleMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GbPeopleMenu"/> class.
        /// </summary>
        public GbPeopleMenu()
        {
            // People entry starts hidden. Its tag is the GbPeoplePage view, not PeoplePage, which
            // PeopleMenu uses.
            this.LocalizationKey = "NavPeople/Content";
            this.Tag = ExperienceView.GbPeoplePage.ToString();
            this.IsVisible = false;
            // Position 400 puts People after Favorites (150) and before PeopleMenu (500).
            this.Position = 400;
            this.MenuName = MenuItems.GbPeople;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/people.svg";
            this.ActiveIconPath = @"Assets\Navigation\people_Active.svg";
        }
    }
}
