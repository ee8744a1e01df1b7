/*
 * Drives the app's navigation menu. The injected menu items are localized once, then each
 * UpdateMenu call shows or hides them, orders them and relabels them from the server's feature
 * customizations and the feature flags, and publishes the visible ones in MenusSource. The account
 * entry lives separately in MenusSourceFooter. Setting SelectedItem, whether from the UI, a launch
 * source or a NavigateToPageEvent, passes the item's Tag to ExperienceManager.Navigate. Messenger
 * events also update notification badges and open the account view. Changes to bound state go
 * through UiDispatcher. Page selection finds nothing until UpdateMenu has filled MenusSource and
 * the footer, and Dispose removes the three messenger registrations.
 */
namespace EvviNo.IntelligentHub.App.WinUI.ViewModels
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Toolkit.Mvvm.ComponentModel;
    using Microsoft.Toolkit.Mvvm.Input;
    using Microsoft.Toolkit.Mvvm.Messaging;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using Windows.Data.Xml.Dom;
    using Windows.UI.Notifications;
    using EvviNo.Hub.Sdk.Navigation;
    using EvviNo.Hub.Sdk.Validation;
    using EvviNo.IntelligentHub.App.Logic;
    using EvviNo.IntelligentHub.App.Logic.Events;
    using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
    using EvviNo.IntelligentHub.App.Logic.Models;
    using EvviNo.IntelligentHub.App.WinUI.ContentDialogs;
    using EvviNo.IntelligentHub.Modules.Infra.Contract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

    #endregion Using

    /// <inheritdoc cref="IMenuViewModel"/>
    [ExcludeFromCodeCoverage]
    public class MenuViewModel : ObservableObject, IMenuViewModel, IDisposable
    {
        /// <summary>
        /// A refernce to messenger for inter process/class communication
        /// </summary>
        private readonly IMessenger messenger;

        /// <summary>
        /// A reference to <see cref="ILogger"/>
        /// </summary>
        private readonly ILogger<MenuViewModel> logger;
        private readonly IResourceLoader resourceLoader;
        private bool isDisposed;
        private bool showMainMenu;
        private bool loadingComplete;
        private ObservableCollection<NavigationMenuUiModel> menusSource;
        private ObservableCollection<NavigationMenuUiModel> menusSourceFooter;
        private NavigationMenuUiModel selectedItem;

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuViewModel"/> class.
        /// </summary>
        /// <param name="logger">The logger instance.</param>
        /// <param name="messenger">The messenger service.</param>
        /// <param name="menus">The collection of menu items.</param>
        /// <param name="uiDispatcher">The UI dispatcher service.</param>
        /// <param name="provider">The service provider.</param>
        /// <param name="experienceManager">The experience manager.</param>
        /// <param name="featureFlagHelper">The feature flag helper.</param>
        public MenuViewModel(ILogger<MenuViewModel> logger, IMessenger messenger, IResourceLoader resourceLoader, IEnumerable<NavigationMenuUiModel> menus, IUIDispatcher uiDispatcher, IServiceProvider provider, IExperienceManager experienceManager, IFeatureFlagHelper featureFlagHelper)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            Validator.ValidateObject(provider, nameof(provider));
            Validator.ValidateObject(experienceManager, nameof(experienceManager));
            Validator.ValidateObject(menus, nameof(menus));
            Validator.ValidateObject(featureFlagHelper, nameof(featureFlagHelper));

            this.logger = logger;
            this.messenger = messenger;
            this.resourceLoader = resourceLoader;
            UiDispatcher = uiDispatcher;
            Provider = provider;
            ExperienceManager = experienceManager;

            this.featureFlagHelper = featureFlagHelper;
            NavigateToPageCommand = new RelayCommand<object>(NavigatePageHandler);

            foreach (var item in menus)
            {
                // Content is localized here, before any customization runs. SetupHome,
                // SetupForYouMenuItem and SetupSupport later overwrite Content on these same
                // instances, so a server label replaces the localized text.
                item.Content = resourceLoader.GetLocalizedString(item.LocalizationKey);
            }

            // Menus holds every candidate item, hidden ones too. The Setup methods mutate these
            // items in place, and UpdateMenu then filters and orders them into MenusSource.
            Menus = menus;

            // MenusSource starts empty so bindings have a collection to observe. MenusSourceFooter
            // stays null until RetrieveUserName creates it.
            MenusSource = new ObservableCollection<NavigationMenuUiModel>();

            // The three handlers are registered against this instance and stay active until
            // Dispose unregisters the same message types.
            messenger.TryRegister<MenuViewModel, UpdateNotificationBadgeCountEvent>(this, (obj, @event) =>
            {
                UpdateNotificationBadgeCount(@event.Value);
            });

            messenger.TryRegister<MenuViewModel, ShowAccountDialogEvent>(this, async (obj, @event) =>
            {
                await NavigateToAccountsWindowAsync();
            });

            // A NavigateToPageEvent carries a page name, not a menu item. NavigateToPage maps that
            // name to a visible menu entry, so the name only takes effect once UpdateMenu has run.
            messenger.TryRegister<MenuViewModel, NavigateToPageEvent>(this, (obj, @event) =>
            {
                NavigateToPage(@event.Value);
            });
        }

        /// <summary> Gets <see cref="IUIDispatcher"/> instance. </summary>
        public IUIDispatcher UiDispatcher { get; }

        /// <summary> Gets <see cref="IServiceProvider"/> instance. </summary>
        public IServiceProvider Provider { get; }

        /// <summary> Gets <see cref="IExperienceManager"/> instance. </summary>
        public IExperienceManager ExperienceManager { get; }
        /// <summary> Gets <see cref="IFeatureFlagHelper"/> instance. </summary>
        public IFeatureFlagHelper featureFlagHelper { get; }

        /// <inheritdoc cref="IMenuViewModel.NavigateToPageCommand"/>
        public RelayCommand<object> NavigateToPageCommand { get; set; }

        /// <summary> Gets the string representation of the <see cref="ExperienceView.AccountsPage"/> experience. </summary>
        public string AccountsPage => ExperienceView.AccountsPage.ToString();

        /// <summary> Gets the margin for lower build versions. </summary>
        public string MarginForLowerBuildVersions { get; }

        /// <inheritdoc cref="IMenuViewModel.Menus"/>
        public IEnumerable<NavigationMenuUiModel> Menus { get; }

        /// <summary> Gets or sets a value indicating whether the menu loading is complete. </summary>
        public bool LoadingComplete
        {
            get => loadingComplete;
            set => SetProperty(ref loadingComplete, value);
        }

        /// <inheritdoc cref="IMenuViewModel.MenusSource"/>
        public ObservableCollection<NavigationMenuUiModel> MenusSource
        {
            get => menusSource;
            set => SetProperty(ref menusSource, value);
        }

        /// <inheritdoc cref="IMenuViewModel.SelectedItem"/>
        public NavigationMenuUiModel SelectedItem
        {
            get => selectedItem;
            set
            {
                SetProperty(ref selectedItem, value);
                // Navigation runs after every assignment, not only on a change. Assigning null
                // passes a null tag, which NavigatePageHandler logs as critical and ignores.
                NavigatePageHandler(selectedItem?.Tag);
            }
        }

        /// <inheritdoc cref="IMenuViewModel.MenusSourceFooter"/>
        public ObservableCollection<NavigationMenuUiModel> MenusSourceFooter
        {
            get => menusSourceFooter;
            set => SetProperty(ref menusSourceFooter, value);
        }

        /// <inheritdoc cref="IMenuViewModel.ShowMainMenu"/>
        public bool ShowMainMenu
        {
            get => showMainMenu;
            set => SetProperty(ref showMainMenu, value);
        }

        /// <inheritdoc cref="IMenuViewModel.ShowMenu(bool)"/>
        public void ShowMenu(bool isVisible)
        {
            // LoadingComplete only ever moves from false to true here, so hiding the menu later
            // does not reset it.
            UiDispatcher.SafeAction(() =>
            {
                if (!LoadingComplete)
                {
                    LoadingComplete = true;
                }

                ShowMainMenu = isVisible;
            });
        }

        /// <inheritdoc cref="IMenuViewModel.UpdateMenu(FeatureCustomizationResponse)"/>
        public void UpdateMenu(FeatureCustomizationResponse featureCustomizations)
        {
            // With a null response the menu keeps its current state, and MenusSource stays empty
            // if this is the first call.
            if (featureCustomizations == null)
                return;

            UiDispatcher.SafeAction(() =>
            {
                // All Setup steps must finish before MenusSource is rebuilt, because the filter
                // and sort read the IsVisible and Position values those steps write. SetupCatalog
                // depends only on the feature flag.
                SetupHome(featureCustomizations);
                SetupCatalog();
                SetupFavorite(featureCustomizations);
                SetupPeople(featureCustomizations);
                SetupForYou(featureCustomizations);
                SetupSupport(featureCustomizations);
                RetrieveUserName();

                // MenusSource is replaced with a new collection instead of being updated in place,
                // so bindings see a single property change. Items sharing a Position keep their
                // order from Menus, because OrderBy is stable.
                MenusSource = Menus.Where(m => m.IsVisible).OrderBy(m => m.Position).ToObservableCollection();
            });
        }

        /// <inheritdoc cref="IMenuViewModel.UpdateUserName()"/>
        public void UpdateUserName()
        {
            UiDispatcher.SafeAction(() =>
            {
                try
                {
                    RetrieveUserName();
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so a failed name lookup leaves the footer
                    // unchanged instead of breaking the dispatcher call.
                    logger?.LogError(ex, nameof(UpdateUserName));
                }
            });
        }

        /// <inheritdoc cref="IMenuViewModel.NavigateToLandingPage()"/>
        public void NavigateToLandingPage()
        {
            var appSettings = Provider.GetService<IAppSettings>();
            // Provider.GetService returns the registered IAppSettings, and only its LaunchSource
            // is read to choose the first page.
            SelectMenuBasedOnLaunchSource(appSettings.LaunchSource);
        }

        private void NavigateToPage(string pageName)
        {
            // The name is normalized first, so either variant of a tab family finds the item whose
            // Tag matches the variant currently shown.
            ExperienceView experience = GetExperienceView(pageName);

            // The lookup runs only over visible items in MenusSource. If none matches, the first
            // footer item, the account entry, is selected instead. Assigning SelectedItem in the
            // dispatcher callback also performs the navigation through the setter.
            UiDispatcher.SafeActionAsync(() => SelectedItem = MenusSource?.Where(m => m.IsVisible && m.Tag == experience.ToString())?.FirstOrDefault() ?? MenusSourceFooter?.FirstOrDefault());
        }

        private ExperienceView GetExperienceView(string experienceName)
        {
            if (Enum.TryParse(experienceName, out ExperienceView experience))
            {
                // Each tab family is normalized to whichever variant the current feature flag
                // exposes, so callers can pass either name. For example, "GbAppCatalogPage" becomes
                // AppCatalogPage when the native app tabs flag is on. For notifications, the hybrid
                // flag selects the web GbNotificationsPage.
                return experience switch
                {
                    ExperienceView.GbAppCatalogPage or ExperienceView.AppCatalogPage => featureFlagHelper.GetFeatureFlag(FeatureConstants.IsNativeAppTabsEnabled, false) ? ExperienceView.AppCatalogPage : ExperienceView.GbAppCatalogPage,
                    ExperienceView.GbNotificationsPage or ExperienceView.NotificationsPage => featureFlagHelper.GetFeatureFlag(FeatureConstants.IsHybridForYouTabEnabled, false) ? ExperienceView.GbNotificationsPage : ExperienceView.NotificationsPage,
                    ExperienceView.GbSupportPage or ExperienceView.SupportPage => featureFlagHelper.GetFeatureFlag(FeatureConstants.IsNativeSupportTabEnabled, false) ? ExperienceView.SupportPage : ExperienceView.GbSupportPage,
                    _ => experience,
                };
            }

            // A name that is not an ExperienceView member falls back to AccountsPage. For example,
            // "Unknown" selects AccountsPage, which has no main-menu item, so NavigateToPage ends
            // up on the footer account entry.
            return ExperienceView.AccountsPage;
        }

        private void SelectMenuBasedOnLaunchSource(LaunchSource launchSource)
        {
            switch (launchSource)
            {
                case LaunchSource.Toast:
                    // A toast launch opens notifications. GetExperienceView turns
                    // NotificationsPage into GbNotificationsPage when the hybrid flag is on.
                    NavigateToPage(ExperienceView.NotificationsPage.ToString());
                    return;

                case LaunchSource.AboutUsDialog:
                    NavigateToPage(ExperienceView.AccountsPage.ToString());
                    return;

                default:
                    // Without a specific launch source, the visible item with the lowest Position
                    // is selected. A custom tab placed LEFT has int.MinValue, so it wins. If no
                    // item is visible, the account footer entry is used.
                    SelectedItem = MenusSource?.OrderBy(m => m.Position)
                                               .Where(m => m.IsVisible)
                                               .FirstOrDefault() ?? MenusSourceFooter?.FirstOrDefault();
                    return;
            }
        }

        private void RetrieveUserName()
        {
            var appSettings = Provider.GetService<IAppSettings>();

            // The concatenation never yields null. With no first or last name it yields " ", which
            // counts as whitespace and falls back to UserName. With only a first name "A" it
            // yields "A " and is kept as it is.
            var fullName = appSettings?.UserData?.FirstName + " " + appSettings?.UserData?.LastName;
            fullName = string.IsNullOrWhiteSpace(fullName) ? appSettings?.UserData?.UserName : fullName;

            string picture = appSettings?.UserData?.Avatar;

            // If both the full name and UserName are blank, the account entry shows the localized
            // "NavAccount/Text" string.
            string username = string.IsNullOrWhiteSpace(fullName) ? resourceLoader.GetLocalizedString("NavAccount/Text") : fullName;

            // The footer is created on first use. Later calls update the existing account item, so
            // the footer holds at most one account entry added by this method.
            MenusSourceFooter ??= new ObservableCollection<NavigationMenuUiModel>();

            var accountMenu = MenusSourceFooter.FirstOrDefault(m => m.MenuName == MenuItems.Account);

            if (accountMenu is not null)
            {
                accountMenu.Content = username;
                accountMenu.PersonPicture = picture;
                return;
            }

            // The AccountMenu is only built when no footer item has MenuName Account. This relies
            // on AccountMenu reporting that MenuName, or each call would add another entry.
            MenusSourceFooter.Add(new AccountMenu()
            {
                Content = username,
                PersonPicture = picture
            });
        }

        /// <inheritdoc cref="IMenuViewModel.NavigatePageHandler(object)"/>
        public void NavigatePageHandler(object expName)
        {
            // The parameter is object because the command binding passes arbitrary values.
            // Anything that is not a non-empty string is logged at critical level, and no
            // navigation happens.
            if (expName is not string experience || string.IsNullOrEmpty(experience))
            {
                logger?.LogCritical("expName is not a valid experience to navigate. Value is {expName}", expName);
                return;
            }

            ExperienceManager.Navigate(experience);
        }

        private async Task NavigateToAccountsWindowAsync()
        {
            var appSettings = Provider.GetService<IAppSettings>();
            // The dialog needs both the pop-up feature flag and tenant self-service. Otherwise the
            // user is sent to the accounts page inside the main frame.
            if (featureFlagHelper.GetFeatureFlag(FeatureConstants.IsAccountPopUpEnabled, false) && appSettings.TenantCustomizationResponse.SelfServiceEnabled)
            {
                // The dialog is created and shown inside the dispatcher callback, so it is
                // constructed on the UI thread.
                await UiDispatcher.SafeActionAsync(async () =>
                {
                    await new AccountsDialog().ShowAsync();
                });
            }
            else
            {
                ExperienceManager.Navigate(ExperienceView.AccountsPage.ToString());
            }
        }

        private static void UpdateTaskBarBadge(int value)
        {
            // The app badge is built from the numeric badge template. The count is written into
            // the value attribute of its root badge element, then pushed through the application's
            // badge updater.
            XmlDocument badgeXml = BadgeUpdateManager.GetTemplateContent(BadgeTemplateType.BadgeNumber);
            XmlElement badgeElement = badgeXml.SelectSingleNode("/badge") as XmlElement;
            badgeElement.SetAttribute("value", value.ToString());
            BadgeNotification badge = new BadgeNotification(badgeXml);
            BadgeUpdater badgeUpdater = BadgeUpdateManager.CreateBadgeUpdaterForApplication();
            badgeUpdater.Update(badge);
        }

        private void UpdateNotificationBadgeCount(int value)
        {
            // The taskbar badge is updated directly on the calling thread, while the menu badges
            // are changed through the dispatcher.
            UpdateTaskBarBadge(value);

            UiDispatcher.SafeAction(() =>
            {
                // Both notification variants receive the count because the feature flag decides
                // which one is visible. For example, a value of 3 gives BadgeCount 3 and ShowBadge
                // true, while 0 or a negative value hides the badge and keeps the number.
                var notificationMenu = MenusSource.FirstOrDefault(m => m.MenuName == MenuItems.GbNotifications);
                if (notificationMenu is not null)
                {
                    notificationMenu.BadgeCount = value;
                    notificationMenu.ShowBadge = value > 0;
                }

                var announmentMenu = MenusSource.FirstOrDefault(m => m.MenuName == MenuItems.Notifications);
                if (announmentMenu is not null)
                {
                    announmentMenu.BadgeCount = value;
                    announmentMenu.ShowBadge = value > 0;
                }
            });

        }
        private void SetupHome(FeatureCustomizationResponse featureCustomizations)
        {
            // The custom tab is looked up in Menus, not MenusSource, so a tab hidden by an earlier
            // response can become visible again.
            var tabsMenuItem = Menus.FirstOrDefault(menu => menu.MenuName == MenuItems.Tabs);

            if (tabsMenuItem is not null)
            {
                tabsMenuItem.IsVisible = !featureCustomizations.HideCustomTab;
                if (tabsMenuItem.IsVisible)
                {
                    // The extreme Position values guarantee first or last place after UpdateMenu
                    // sorts by Position, whatever the other items' positions are. A hidden tab
                    // keeps its previous Position.
                    tabsMenuItem.Position = featureCustomizations.CustomTabPosition == CustomTabPosition.LEFT ? int.MinValue : int.MaxValue;

                    if (!string.IsNullOrEmpty(featureCustomizations.CustomTabLabel))
                    {
                        tabsMenuItem.Content = featureCustomizations.CustomTabLabel;
                    }
                }
            }
        }

        private void SetupCatalog()
        {
            // Exactly one of the two catalog items is visible at a time, chosen by the native app
            // tabs flag. The response is not consulted.
            bool isNativeAppTabsEnabled = featureFlagHelper.GetFeatureFlag(FeatureConstants.IsNativeAppTabsEnabled, false);

            var catalogMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.GbAppCatalog);
            if (catalogMenuItem is not null)
            {
                catalogMenuItem.IsVisible = !isNativeAppTabsEnabled;
            }

            var nativeCatalogMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.AppCatalog);
            if (nativeCatalogMenuItem is not null)
            {
                nativeCatalogMenuItem.IsVisible = isNativeAppTabsEnabled;
            }
        }
        private void SetupFavorite(FeatureCustomizationResponse featureCustomizations)
        {
            var isNativeAppTabsEnabled = featureFlagHelper.GetFeatureFlag(FeatureConstants.IsNativeAppTabsEnabled, false);

            var favoriteMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.GbFavorites);
            if (favoriteMenuItem is not null)
            {
                favoriteMenuItem.IsVisible = featureCustomizations.FavoritesEnabled && !isNativeAppTabsEnabled;
            }
            var isFavoriteEnabled = featureCustomizations.FavoritesEnabled;
            // FeatureConstants.FavoriteEnabled is static shared state set on every UpdateMenu.
            // Other code reading it sees the value from the most recent response.
            FeatureConstants.FavoriteEnabled = isFavoriteEnabled;

            var nativeFavoriteMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.Favorites);
            if (nativeFavoriteMenuItem is not null)
            {
                // Favorites shows the native or the web variant according to the same flag as the
                // catalog, and neither variant when FavoritesEnabled is false.
                nativeFavoriteMenuItem.IsVisible = featureCustomizations.FavoritesEnabled && isNativeAppTabsEnabled;
            }
        }
        private void SetupPeople(FeatureCustomizationResponse featureCustomizations)
        {
            var peopleMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.People);
            if (peopleMenuItem is not null)
            {
                peopleMenuItem.IsVisible = !featureCustomizations.HidePeopleTab;
            }
        }

        private void SetupForYou(FeatureCustomizationResponse featureCustomizations)
        {
            // Which notifications item gets configured depends on this flag. The other variant
            // keeps whatever IsVisible it already had.
            var experience = featureFlagHelper.GetFeatureFlag("HybridForYouTabEnabled", false) ? MenuItems.GbNotifications : MenuItems.Notifications;
            var announcementMenuItem = Menus.FirstOrDefault(m => m.MenuName == experience);
            SetupForYouMenuItem(announcementMenuItem, featureCustomizations);

        }

        private void SetupForYouMenuItem(NavigationMenuUiModel menuItem, FeatureCustomizationResponse featureCustomizations)
        {
            if (menuItem is not null)
            {
                // With both notifications and the For You flag on, the item is rebranded as For
                // You with its own label and icons. When only notifications are on, it stays
                // visible under its current label. Labels and icons set by an earlier call are not
                // reverted in that branch.
                if (featureCustomizations.NotificationsEnabled && featureCustomizations.ForYouFlagEnabled)
                {
                    menuItem.IsVisible = true;
                    menuItem.Content = resourceLoader.GetLocalizedString("NavForYou/Content");
                    menuItem.InActiveIconPath = "ms-appx:///Assets/Navigation/for_You.svg";
                    menuItem.ActiveIconPath = @"Assets\Navigation\for_You_Active.svg";
                    return;
                }

                menuItem.IsVisible = featureCustomizations.NotificationsEnabled;
            }
        }

        private void SetupSupport(FeatureCustomizationResponse featureCustomizations)
        {
            bool isNativeSupportTabsEnabled = featureFlagHelper.GetFeatureFlag(FeatureConstants.IsNativeSupportTabEnabled, false);

            // As with the catalog, the flag picks the web or the native support item. Both are
            // hidden when self-service is disabled.
            var supportMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.GbSupport);

            if (supportMenuItem is not null)
            {
                supportMenuItem.IsVisible = featureCustomizations.SelfServiceEnabled && !isNativeSupportTabsEnabled;
                // A custom self-service label replaces Content only on the visible item. An empty
                // label keeps the localized text.
                if (supportMenuItem.IsVisible && !string.IsNullOrEmpty(featureCustomizations.SelfServiceLabel))
                {
                    supportMenuItem.Content = featureCustomizations.SelfServiceLabel;
                }
            }

            var nativeSupportMenuItem = Menus.FirstOrDefault(m => m.MenuName == MenuItems.Support);

            if (nativeSupportMenuItem is not null)
            {
                nativeSupportMenuItem.IsVisible = featureCustomizations.SelfServiceEnabled && isNativeSupportTabsEnabled;
                if (nativeSupportMenuItem.IsVisible && !string.IsNullOrEmpty(featureCustomizations.SelfServiceLabel))
                {
                    nativeSupportMenuItem.Content = featureCustomizations.SelfServiceLabel;
                }
            }
        }


        #region Dispose

        /// <summary>
        /// Releases the messenger registrations held by this instance.
        /// </summary>
        /// <param name="disposing">Whether managed resources are being released.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The isDisposed flag makes repeated Dispose calls do nothing. Only an explicit
            // dispose unregisters the handlers, because the finalizer path passes false.
            if (!isDisposed)
            {
                if (disposing)
                {
                    messenger.Unregister<UpdateNotificationBadgeCountEvent>(this);
                    messenger.Unregister<ShowAccountDialogEvent>(this);
                    messenger.Unregister<NavigateToPageEvent>(this);
                }

                isDisposed = true;
            }
        }

        /// <inheritdoc cref="IDisposable.Dispose"/>
        public void Dispose()
        {
            Dispose(true);
            // SuppressFinalize tells the runtime not to finalize this instance once the messenger
            // registrations are released, and it has no effect if the class declares no finalizer.
            GC.SuppressFinalize(this);
        }
        #endregion Dispose
    }
}
