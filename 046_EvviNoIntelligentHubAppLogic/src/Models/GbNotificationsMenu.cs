namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

    /// <summary>
    /// Gb Notifications Menu.
    /// </summary>
    public class GbNotificationsMenu : NavigationMenuUiModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GbNotificationsMenu"/> class.
        /// </summary>
        public GbNotificationsMenu()
        {
            // The same localization key is used by NotificationsMenu, so both entries show the
            // same label text.
            this.LocalizationKey = "NavNotifications/Content";
            this.Tag = ExperienceView.GbNotificationsPage.ToString();
            this.IsVisible = false;
            // Position 600 sits between PeopleMenu (500) and NotificationsMenu (700).
            this.Position = 600;
            this.MenuName = MenuItems.GbNotifications;
            this.InActiveIconPath = "ms-appx:///Assets/Navigation/notifications.svg";
            this.ActiveIconPath = @"Assets\Navigation\notifications_Active.svg";
        }
    }
}
