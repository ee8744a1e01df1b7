using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Models
{
    /// <summary>
    /// The account menu.
    /// </summary>
    public class AccountMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AccountMenu"/> class.
        /// </summary>
        public AccountMenu()
        {
            this.Tag = ExperienceView.AccountsPage.ToString();
            this.IsVisible = true;
            // Position 800 places Account after Catalog (300), App Catalog (200) and Favorites
            // (175), assuming menus sort by Position ascending.
            this.Position = 800;
            this.MenuName = MenuItems.Account;
            // Shows a person picture instead of an icon path, and is the only menu here visible
            // from the start.
            this.IsPersonPicture = true;
        }
    }
}
