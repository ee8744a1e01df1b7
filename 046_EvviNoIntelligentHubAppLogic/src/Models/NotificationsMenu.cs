namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// Notifications Menu.
    /// </summary>
    public class NotificationsMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationsMenu"/> class.
        /// </summary>
        public NotificationsMenu()
        {
            // No icon paths are set, so both icon properties stay null for this entry.
            this.LocalizationKey = "NavNotifications/Content";
            this.Tag = ExperienceView.NotificationsPage.ToString();
            this.IsVisible = false;
            // Position 700 sits after GbNotificationsMenu (600) and before GbSupportMenu (800).
            this.Position = 700;
            this.MenuName = MenuItems.Notifications;
        }
    }
}
