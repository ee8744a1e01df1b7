namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// PeopleMenu.
    /// </summary>
    public class PeopleMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PeopleMenu"/> class.
        /// </summary>
        public PeopleMenu()
        {
            // Shares the People label but opens the PeoplePage view and sets no icons, so both
            // icon paths stay null.
            this.LocalizationKey = "NavPeople/Content";
            this.Tag = ExperienceView.PeoplePage.ToString();
            this.IsVisible = false;
            this.Position = 500;
            this.MenuName = MenuItems.People;
        }
    }
}
