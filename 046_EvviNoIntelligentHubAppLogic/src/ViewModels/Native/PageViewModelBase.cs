/*
 * Shared base for native hub page view models. It holds the bindable flags and search results that
 * pages bind to, and it sends tile actions (detail, launch, request, install, favorite, category)
 * to IAppActionService and to IExperienceManager navigation. It also walks the user through
 * pending app EULAs. Every public settable property passes its SetProperty call to
 * UiDispatcher.SafeAction, including values set from continuations after ConfigureAwait(false).
 * Derived pages supply loading, refresh and per-entitlement updates; UpdateEntitlementAsync is fed
 * by favorite toggles and, once RegisterForEvents is called, by EntitlementsChangedEvent messages.
 * Dispose disposes both semaphores and unregisters the messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using EvviNo.IntelligentHub.App.Logic.Events.Catalog;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using Category = EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using System.Threading.Tasks;

#pragma warning disable CS8601

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public abstract class PageViewModelBase : ObservableObject, IDisposable
    {
        /// <summary>
        /// The same delay serves two purposes: a launch button stays locked this long after the
        /// launch call returns, and the decline toast stays visible this long.
        /// </summary>
        private const int CooldownMilliseconds = 5000; // 5 seconds cooldown

        public abstract Task RefreshClickedAsync(object sender, RoutedEventArgs args);

        public abstract Task LoadPageDataAsync();

        /// <summary>
        /// Called with a freshly loaded storage entitlement after a successful favorite toggle, and
        /// once per item when an EntitlementsChangedEvent arrives, so each derived page decides how
        /// its own tiles reflect the change.
        /// </summary>
        protected abstract Task UpdateEntitlementAsync(Storage.Contract.Models.Entitlement entitlementObj);

        /// <summary>
        /// Guards Dispose so a second call does nothing.
        /// </summary>
        private bool disposedValue;

        protected IMessenger Messenger { get; }

        protected IEntitlementService EntitlementService { get; }
        protected IAppEulaService AppEulaService { get; }
        protected ISearchEntitlementsService SearchEntitlementsService { get; set; }
        protected IEnrollmentEulaService EnrollmentEulaService { get; }

        protected IAppActionService AppActionService { get; }
        private IResourceLoader resourceLoader { get; }


        protected IUIDispatcher UiDispatcher { get; }

        protected IExperienceManager ExperienceManager { get; }

        private SortOrder sortOrder;

        private ObservableCollection<object> searchItemSource;

        private bool refreshInProgress;

        private bool isPreviewScreenVisible;

        private bool isProgressRingVisible;

        private bool isBannerVisible;

        private bool isDeclineToastNotificationVisible;

        public bool IsProgressRingVisible
        {
            get => this.isProgressRingVisible;
            // The value is not written directly; SetProperty runs inside UiDispatcher.SafeAction,
            // which lets background continuations set it too.
            set => this.UiDispatcher.SafeAction(() => SetProperty(ref this.isProgressRingVisible, value));
        }

        public bool IsPreviewScreenVisible
        {
            get => isPreviewScreenVisible;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isPreviewScreenVisible, value));
        }

        public bool IsBannerVisible
        {
            get => isBannerVisible;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isBannerVisible, value));
        }

        public bool IsDeclineToastNotificationVisible
        {
            get => isDeclineToastNotificationVisible;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isDeclineToastNotificationVisible, value));
        }

        private bool isEnrollmentEulaBannerVisible;

        public bool IsEnrollmentEulaBannerVisible
        {
            get => isEnrollmentEulaBannerVisible;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isEnrollmentEulaBannerVisible, value));
        }

        /// <summary>
        /// Capacity one, so SearchTextChanged calls take turns and only one search result is
        /// assigned at a time.
        /// </summary>
        protected readonly SemaphoreSlim searchSemaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Capacity one; not used by this class itself, and disposed together with
        /// searchSemaphoreSlim in Dispose.
        /// </summary>
        protected readonly SemaphoreSlim updateEntitlementsSemaphore = new SemaphoreSlim(1, 1);
        protected readonly ILogger<PageViewModelBase> logger;
        private readonly IAppSettings appSettings;

        /// <summary>
        /// The constructor only stores dependencies and does not call RegisterForEvents, so a
        /// derived type must call it to receive entitlement and launch-dialog messages.
        /// </summary>
        protected PageViewModelBase(
            IMessenger messenger,
            IResourceLoader resourceLoader,
            IUIDispatcher uiDispatcher,
            IEntitlementService entitlementService,
            ISearchEntitlementsService searchEntitlementsService,
            IAppActionService appActionService,
            IExperienceManager experienceManager,
            IAppEulaService appEulaService,
            IEnrollmentEulaService enrollmentEulaService,
            ILogger<PageViewModelBase> logger,
            IAppSettings appSettings)
        {
            Messenger = messenger;
            this.resourceLoader = resourceLoader;
            UiDispatcher = uiDispatcher;
            EntitlementService = entitlementService;
            SearchEntitlementsService = searchEntitlementsService;
            AppActionService = appActionService;
            ExperienceManager = experienceManager;
            AppEulaService = appEulaService;
            EnrollmentEulaService = enrollmentEulaService;
            this.logger = logger;
            this.appSettings = appSettings;
            // Starts as an empty collection rather than null, so bindings have something to show
            // before the first search.
            SearchItemSource = new ObservableCollection<object>();
        }

        public virtual void OnGoToAppDetailClicked(EntitlementTile entitlement)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("DetailApp", entitlement);
            // The tile is passed under the "DetailApp" key, which the detail page reads from the
            // navigation parameters.
            ExperienceManager.Navigate(HubExperiences.AppDetailPage.Name, navigationParameters, false);
        }

        /// <summary>
        /// Sets the app display order to the peferred order value
        /// </summary>
        public virtual void SetAppDisplayOrder(AppDisplayOrder orderType)
        {
            // None means "restore": the persisted setting is loaded into the property. Any other
            // value is applied and also written back to appSettings, e.g. choosing a non-None
            // order saves it and it is restored on the next None call.
            if (orderType == AppDisplayOrder.None)
            {
                AppDisplayOrder = appSettings.AppDisplayOrder;
            }
            else
            {
                AppDisplayOrder = orderType;
                appSettings.AppDisplayOrder = AppDisplayOrder;
            }
        }

        /// <summary>
        /// Triggers the search operations
        /// </summary>
        public virtual Task TriggerSearchAsync(object sender, SearchParameters args)
        {
            // Search only hands the parameters to the search page under the "Search" key; the
            // returned task is already complete once Navigate returns.
            logger.LogDebug("Search is triggered");
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("Search", args);
            ExperienceManager.Navigate(HubExperiences.AppSearchPage.Name, navigationParameters, false);
            logger.LogDebug("Navigation to app search page completed");

            return Task.CompletedTask;
        }

        /// <summary>
        /// The tile is locked by IsLaunchInProgress for the whole launch plus the 5000 ms cooldown,
        /// so repeated clicks during that window return at once; the finally block clears the flag
        /// even if the launch throws.
        /// </summary>
        public virtual async Task OnAppLaunchClicked(EntitlementTile entitlement)
        {
            // If any launch is in progress, ignore
            if (entitlement.IsLaunchInProgress || entitlement.IsClientLaunchInProgress || entitlement.IsBrowserLaunchInProgress)
            {
                return;
            }

            await UiDispatcher.SafeActionAsync(() => entitlement.IsLaunchInProgress = true);
            try
            {
                await AppActionService.HandleAppLaunchAsync(entitlement).ConfigureAwait(false);
                await Task.Delay(CooldownMilliseconds).ConfigureAwait(false);
            }
            finally
            {
                await UiDispatcher.SafeActionAsync(() => entitlement.IsLaunchInProgress = false);
            }
        }

        public virtual async Task OnHorizonLaunchClicked(HorizonLaunchEventArgs launchArgs)
        {
            var entitlement = launchArgs.Entitlement;
            // Only the exact string "BROWSER" counts as a browser launch; any other LaunchType,
            // including null, is treated as a client launch.
            bool isBrowserLaunch = launchArgs.LaunchType == "BROWSER";

            // Only the flag for the requested launch kind is checked, so a browser launch and a
            // client launch of the same tile can run at the same time, each with its own cooldown.
            if ((isBrowserLaunch && entitlement.IsBrowserLaunchInProgress) ||
                (!isBrowserLaunch && entitlement.IsClientLaunchInProgress))
            {
                return;
            }

            await SetLaunchInProgressFlagAsync(entitlement, isBrowserLaunch, true).ConfigureAwait(false);

            try
            {
                await AppActionService.HandleHorizonLaunchAsync(launchArgs).ConfigureAwait(false);
                await Task.Delay(CooldownMilliseconds).ConfigureAwait(false);
            }
            finally
            {
                await SetLaunchInProgressFlagAsync(entitlement, isBrowserLaunch, false).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Maps the launch kind to its flag so set and clear always touch the same property, and
        /// the change goes through the UI dispatcher.
        /// </summary>
        private async Task SetLaunchInProgressFlagAsync(EntitlementTile entitlement, bool isBrowserLaunch, bool value)
        {
            if (isBrowserLaunch)
            {
                await UiDispatcher.SafeActionAsync(() => entitlement.IsBrowserLaunchInProgress = value);
            }
            else
            {
                await UiDispatcher.SafeActionAsync(() => entitlement.IsClientLaunchInProgress = value);
            }
        }

        public virtual async Task OnRequestClickedAsync(EntitlementTile entitlement)
        {
            // A false result is not reported here; only success is logged.
            var result = await AppActionService.RequestAppAsync(entitlement).ConfigureAwait(false);
            if (result)
            {
                logger.LogDebug("Request action completed for entitlement: {AppName}",
                    entitlement.Name);
            }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand instance.
        /// </summary>
        public ICommand ReviewEulaCommand => new RelayCommand(OnReviewEulaClicked);

        public ICommand ReviewEnrollmentEulaCommand => new RelayCommand(OnReviewEnrollmentEulaClicked);


        public void CategoryItemClicked(Category category)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("SelectedCategory", category);
            // A category named "ActiveApps" opens the activity view, while every other category,
            // or a null category, opens the category page with the category passed as
            // "SelectedCategory".
            ExperienceManager.Navigate(category?.name == "ActiveApps" ? HubExperiences.ViewActivity.Name : HubExperiences.AppCategoryPage.Name, navigationParameters, false);
        }

        public async Task SearchTextChanged(object sender, string searchText)
        {
            await searchSemaphoreSlim.WaitAsync();
            try
            {
                // Setting null first guarantees a property change even if the service returns the
                // same collection instance, because SetProperty skips notification when the new
                // value equals the old one.
                SearchItemSource = null;
                SearchItemSource = await SearchEntitlementsService.GetSearchResultsAsync(searchText);
            }
            finally
            {
                // Released in finally so a failing search does not block every later search.
                searchSemaphoreSlim.Release();
            }
        }

        public async Task SelectedItemAsync(object sender, object selectedItem)
        {
            // Selection types other than EntitlementWeb and AppCategory are ignored.
            switch (selectedItem)
            {
                case EntitlementWeb selectedApp:
                    {
                        // The search hit carries only web data, so the full storage entitlement is
                        // fetched by appId and mapped to a tile before navigating to the detail
                        // page.
                        var entitlement = await EntitlementTileMapper.MapFromAsync(await EntitlementService
                            .GetEntitlementAsync(selectedApp.appId).ConfigureAwait(false)).ConfigureAwait(false);
                        this.OnGoToAppDetailClicked(entitlement);
                    }
                    break;
                case AppCategory currentCategory:
                    {
                        // A Category is built from the search hit, with its name and the appIds of
                        // its entitlements, so CategoryItemClicked can route it like a
                        // landing-page category.
                        var category = new Category()
                        {
                            name = currentCategory.categoryName,
                            appIds = currentCategory.entitlements.Select(x => x.appId).ToList()
                        };

                        this.CategoryItemClicked(category);
                    }
                    break;
            }
        }

        public ObservableCollection<object> SearchItemSource
        {
            get => searchItemSource;
            set => UiDispatcher.SafeAction(() => SetProperty(ref searchItemSource, value));
        }

        public bool RefreshInProgress
        {
            get => refreshInProgress;
            set => UiDispatcher.SafeAction(() => SetProperty(ref refreshInProgress, value));
        }

        public async Task OnToggleFavoriteClicked(EntitlementTile entitlement)
        {
            // The target state is the opposite of the tile's current one, e.g. a tile with
            // IsFavorite false asks the service to make it a favorite.
            var isFavorite = !entitlement.IsFavorite;
            var result = await AppActionService.ToggleFavoriteActionAsync(entitlement, isFavorite).ConfigureAwait(false);

            if (result)
            {
                // On success the stored entitlement is reloaded and passed to the derived page, so
                // the page shows the stored state rather than the local flip.
                var entitlementStorageModel = await this.EntitlementService.GetEntitlementAsync(entitlement.AppId).ConfigureAwait(isFavorite);
                await UpdateEntitlementAsync(entitlementStorageModel);
                return;
            }

            // Any failure of the toggle shows a localized error through the info bar message.
            Messenger.Send(new InfoBarNotifyEvent((this.resourceLoader.GetString("ToggleFavoriteErrorMessage/Text"), true)));
        }

        protected IEnumerable<EntitlementTile> SortEntitlementsBySelectedOrder(IEnumerable<EntitlementTile> entitlementTiles)
        {
            // Descending sorts by name Z to A, Size puts the largest first, and Ascending or any
            // other value sorts by name A to Z. The result is a deferred LINQ query: the order is
            // fixed by SortOrder at the time of this call, but the source is only read when the
            // result is enumerated.
            switch (SortOrder)
            {
                case SortOrder.Descending:
                    return entitlementTiles.OrderByDescending(e => e.Name);
                case SortOrder.Size:
                    return entitlementTiles.OrderByDescending(e => e.Size);
                case SortOrder.Ascending:
                default:
                    return entitlementTiles.OrderBy(e => e.Name);
            }
        }

        /// <summary>
        /// Same ordering rules as the tile overload, applied to storage entitlements before they
        /// are mapped.
        /// </summary>
        protected IEnumerable<Storage.Contract.Models.Entitlement> SortEntitlementsBySelectedOrder(IEnumerable<Storage.Contract.Models.Entitlement> entitlements)
        {
            switch (SortOrder)
            {
                case SortOrder.Descending:
                    return entitlements.OrderByDescending(e => e.Name);
                case SortOrder.Size:
                    return entitlements.OrderByDescending(e => e.Size);
                case SortOrder.Ascending:
                default:
                    return entitlements.OrderBy(e => e.Name);
            }
        }

        public async Task ToggleFavoriteClicked(object sender, object args)
        {
            // Only EntitlementWeb arguments are handled; they are mapped with the synchronous
            // mapper and then follow the normal toggle path.
            if (args is EntitlementWeb selectedApp)
            {
                var entitlement = EntitlementTileMapper.MapFrom(selectedApp);
                await OnToggleFavoriteClicked(entitlement);
            }
        }

        public async void OnInstallClicked(EntitlementTile entitlement)
        {
            // Nothing is reported on a false result; success is only logged.
            var result = await AppActionService.InstallActionAsync(entitlement).ConfigureAwait(false);
            if (result)
            {
                logger.LogDebug("Install action completed for entitlement: {AppName}",
                    entitlement.Name);
            }
        }

        public async void OnUninstallClicked(EntitlementTile entitlement)
        {
            var result = await AppActionService.UninstallActionAsync(entitlement).ConfigureAwait(false);
            if (result)
            {
                logger.LogDebug("Uninstall action completed for entitlement: {AppName}",
                    entitlement.Name);
            }
        }


        public void HandleVirtualAppProgress(LaunchStatusApiResponse statusRes)
        {
            // Only the exact code "Show Progress Ring" shows the ring; any other code hides it at
            // once.
            if (statusRes.Code == "Show Progress Ring")
            {
                // Show the progress ring
                this.IsProgressRingVisible = true;
                // The hide runs on the thread pool and is not awaited, so this method returns at
                // once and the ring turns off about 3 seconds later.
                _ = Task.Run(async () =>
                {
                    await DelayAndHideProgressRing();
                });
            }
            else
            {
                this.IsProgressRingVisible = false;
            }
        }

        [ExcludeFromCodeCoverage]
        public void OnGridViewSizeChanged(Microsoft.UI.Xaml.Controls.GridView gridView)
        {
            // An exception ends the pass: items already resized keep their new width and the rest
            // keep their old one.
            try
            {
                // The items are copied to a list first, and each visible item is sized in turn.
                // Items without a realized container or template root are skipped.
                var allItems = gridView.Items.ToList();

                foreach (var item in allItems)
                {
                    var container = gridView.ContainerFromItem(item) as Microsoft.UI.Xaml.Controls.GridViewItem;
                    if (container == null) continue;

                    var rootControl = container.ContentTemplateRoot as FrameworkElement;
                    if (rootControl is null) continue;

                    double width = CalculateWidth(rootControl, container, gridView);

                    // The template root and its container get the same width so the card fills its
                    // grid cell.
                    rootControl.Width = width;
                    container.Width = width;
                }
            }
            catch
            {
            }
        }

        [ExcludeFromCodeCoverage]
        private double CalculateWidth(Microsoft.UI.Xaml.FrameworkElement control, Microsoft.UI.Xaml.FrameworkElement container, Microsoft.UI.Xaml.Controls.GridView gridView)
        {
            try
            {
                // Worked example: grid ActualWidth 1000, MinWidth 300 and a 4 px margin on each of
                // the four sides gives totalMargins 16 and 316 per card. That makes 3 columns and
                // (int)(1000/3) - 16 = 317, which is returned because it exceeds 300.
                double totalMargins = control.Margin.Left + control.Margin.Right + container.Margin.Left + container.Margin.Right;
                double cardWidthWithMargins = container.MinWidth + totalMargins;

                // At least one column is used, so a grid narrower than one card still gets a
                // width; e.g. ActualWidth 200 yields 184, which is then raised to MinWidth 300.
                int columnCount = Math.Max(1, (int)(gridView.ActualWidth / cardWidthWithMargins));

                double calculatedWidth = (int)(gridView.ActualWidth / columnCount) - totalMargins;

                return Math.Max(calculatedWidth, container.MinWidth);
            }
            catch
            {
                // If anything fails while reading layout values, the card falls back to its
                // minimum width.
                return container.MinWidth;
            }
        }

        private async Task DelayAndHideProgressRing()
        {
            // ConfigureAwait(false) means the property is set off the UI thread; the setter's
            // dispatcher call covers that.
            await Task.Delay(TimeSpan.FromSeconds(3)).ConfigureAwait(false);
            this.IsProgressRingVisible = false;
        }

        public SortOrder SortOrder
        {
            get => this.sortOrder;
            set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.sortOrder, value));
        }

        public AppDisplayOrder AppDisplayOrder
        {
            get => this.appDisplayOrder;
            set => UiDispatcher.SafeAction(() => SetProperty(ref this.appDisplayOrder, value));
        }
        private AppDisplayOrder appDisplayOrder;

        public void Dispose()
        {
            Dispose(disposing: true);

            // Suppress finalization to ensure the object is disposed properly
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Managed resources are released only on the first call with disposing true. After
            // that, SearchTextChanged throws ObjectDisposedException from the disposed semaphore.
            if (!disposedValue)
            {
                if (disposing)
                {
                    this.searchSemaphoreSlim.Dispose();
                    this.updateEntitlementsSemaphore.Dispose();

                    this.UnregisterEvents();
                }

                this.disposedValue = true;
            }
        }

        protected virtual void RegisterForEvents()
        {
            // TryRegister adds a handler only if this recipient is not already registered for the
            // message type, so calling RegisterForEvents twice does not double-subscribe.
            Messenger.TryRegister<PageViewModelBase, EntitlementsChangedEvent>(this,
                async (obj, @event) =>
                {
                    await UpdateEntitlementsAsync(@event.Value);
                });

            Messenger.TryRegister<PageViewModelBase, LaunchDialogResponseEvent>(this,
                (obj, @event) =>
                {
                    this.HandleVirtualAppProgress(@event.Value);
                });
        }

        protected virtual void UnregisterEvents()
        {
            // The same recipient is passed as in RegisterForEvents, so both handlers are removed.
            Messenger.Unregister<EntitlementsChangedEvent>(this);
            Messenger.Unregister<LaunchDialogResponseEvent>(this);
            Messenger.Unregister<ServerErrorEvent>(this);
        }

        /// <summary>
        /// Add or update entitlements
        /// </summary>
        private async Task UpdateEntitlementsAsync(IEnumerable<Storage.Contract.Models.Entitlement> entitlements)
        {
            // Items are updated one after another in sequence order. A failure on one is logged
            // with its AppId and the loop moves on, so one bad entitlement does not stop the
            // others.
            foreach (var entitlement in entitlements)
            {
                try
                {
                    await UpdateEntitlementAsync(entitlement);
                }
                catch (Exception ex)
                {
                    logger.LogWarning(ex, "Error updating entitlement {AppId}.", entitlement?.AppId);
                }
            }
        }

        /// <summary>
        /// Method to show pending Eula's to user.
        /// Call this once user is authenticated.
        /// </summary>
        public async Task ShowPendingEulaAsync()
        {
            try
            {
                // Order matters: nothing pending ends the call, and an already visible banner is
                // shown again without reopening the dialog. Only otherwise is the notification
                // dialog shown and its answer handled.
                if (!AppEulaService.IsEulaPending)
                {
                    return;
                }

                if (AppEulaService.IsEulaUIBannerVisible)
                {
                    ShowEulaBanner();
                    return;
                }

                var dialogResult = await AppEulaService.ShowEulaNotificationDialogAsync().ConfigureAwait(false);
                await HandleEulaDialogResponseAsync(dialogResult).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Errors from the dialog or the accept/decline flow are logged, not rethrown, so a
                // caller after sign-in is not interrupted.
                logger.LogError(ex, "Error in showing pending Eula");
            }
        }

        /// <summary>
        /// Here handling of App Eula dialog response
        /// </summary>
        private async Task HandleEulaDialogResponseAsync(ContentMessageDialogResult dialogResult)
        {
            // None (dismissed) leaves the user with the banner. Primary starts the accept or decline
            // walk. Any other result does nothing.
            if (dialogResult == ContentMessageDialogResult.None)
            {
                ShowEulaBanner();
            }
            else if (dialogResult == ContentMessageDialogResult.Primary)
            {
                await HandlePendingEulasAsync().ConfigureAwait(false);
            }
        }

        private void ShowEulaBanner()
        {
            // The service flag is set as well as the view model property, so later
            // ShowPendingEulaAsync calls go straight to the banner instead of opening the dialog
            // again.
            AppEulaService.IsEulaUIBannerVisible = true;
            IsBannerVisible = true;
        }

        /// <summary>
        /// Command handler for the banner's review button. It is async void, so exceptions are
        /// caught here; otherwise they would escape where no caller can observe them.
        /// </summary>
        private async void OnReviewEulaClicked()
        {
            try
            {
                await HandlePendingEulasAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error in reviewing pending Eula");
            }
        }

        /// <summary>
        /// Handle click on enrollment EULA Review button - navigate to Support page
        /// </summary>
        private void OnReviewEnrollmentEulaClicked()
        {
            try
            {
                // Navigation goes through a message rather than IExperienceManager, and the target
                // page is named by the enum value's string.
                Messenger.Send(new NavigateToPageEvent(ExperienceView.SupportPage.ToString()));
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error navigating to Support page from enrollment EULA banner");
            }
        }

        /// <summary>
        /// Checks for pending enrollment EULAs and shows the banner if any exist
        /// </summary>
        public async Task CheckAndShowEnrollmentEulaBannerAsync()
        {
            try
            {
                // The banner simply mirrors the service answer, and any failure hides it.
                bool hasPendingEulas = await EnrollmentEulaService.HasPendingEnrollmentEulasAsync().ConfigureAwait(false);
                IsEnrollmentEulaBannerVisible = hasPendingEulas;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error checking for pending enrollment EULAs");
                IsEnrollmentEulaBannerVisible = false;
            }
        }

        private bool isPendingEulaProgressRing;

        public bool IsPendingEulaProgressRing
        {
            get => isPendingEulaProgressRing;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isPendingEulaProgressRing, value));
        }

        private async Task HandlePendingEulasAsync()
        {
            // Both rings are set before any service call and cleared in finally, so they always
            // turn off, even on early return or exception. Exceptions still reach the caller after
            // the finally block.
            IsPendingEulaProgressRing = true;
            IsProgressRingVisible = true;

            try
            {
                var pendingEulas = await GetValidPendingEulasAsync().ConfigureAwait(false);
                // A null list, from the user giving up on retries, and an empty list both end the
                // flow without showing a dialog.
                if (pendingEulas == null || !pendingEulas.Any())
                    return;

                await ProcessEulasAsync(pendingEulas).ConfigureAwait(false);
            }
            finally
            {
                IsProgressRingVisible = false;
                IsPendingEulaProgressRing = false;
                // The banner is recomputed from a fresh fetch after every run, so it stays visible
                // only while EULAs remain pending.
                await UpdateBannerVisibilityAsync().ConfigureAwait(false);
            }
        }


        private async Task<IReadOnlyList<AppEulaInfo>> GetValidPendingEulasAsync()
        {
            // here call an api which not just fetch the pending EULA(s), it also prepares the eula_detail
            // why? because without prepared eula_detail, we can not show the pending eula dialog box
            var pendingEulas = await GetPendingEulasAsync().ConfigureAwait(false);

            // Retry loop for missing EULA details
            while (pendingEulas.Any(e => e.EulaDetail == null))
            {
                // The user chooses between retrying and giving up; only Primary fetches again, and
                // any other answer returns null. An empty list never enters the loop and is
                // returned as is.
                var userChoice = await AppEulaService.ShowErroMessageWhileFetchingPendingEulas().ConfigureAwait(false);
                if (userChoice == ContentMessageDialogResult.Primary)
                {
                    pendingEulas = await GetPendingEulasAsync().ConfigureAwait(false);
                    continue;
                }
                return null;
            }

            return pendingEulas;
        }

        private async Task ProcessEulasAsync(IReadOnlyList<AppEulaInfo> pendingEulas)
        {
            // Walkthrough: with two pending EULAs the picker opens; accepting one re-fetches, and
            // if one remains it is shown directly without the picker. The loop ends when the list
            // is empty, the picker returns null, or a step returns false.
            while (pendingEulas.Count > 0)
            {
                var selectedEula = pendingEulas.Count == 1
                    ? pendingEulas[0]
                    : await ShowMultipleEulaDialogAsync(pendingEulas).ConfigureAwait(false);

                if (selectedEula == null)
                    break;

                bool? result = await ProcessSingleEulaAsync(selectedEula).ConfigureAwait(false);
                // After a confirmed accept or decline, the list is fetched again instead of
                // removing the item locally, so the service decides what is still pending.
                if (result == true)
                {
                    pendingEulas = await GetPendingEulasAsync().ConfigureAwait(false);
                }
                else if (result == false)
                {
                    break;
                }
            }
        }


        private Task<IReadOnlyList<AppEulaInfo>> GetPendingEulasAsync() =>
            AppEulaService.GetPendingEulasInfo();

        /// <summary>
        /// Returns true when an accept or decline was recorded, false to end the whole process (a
        /// failed service call or a dismissed dialog), and null to keep going without a change.
        /// </summary>
        private async Task<bool?> ProcessSingleEulaAsync(AppEulaInfo eula)
        {
            var dialogResult = await AppEulaService.AcceptOrDeclineEulaDialogueAsync(eula).ConfigureAwait(false);

            switch (dialogResult)
            {
                case ContentMessageDialogResult.Primary:
                    // When the service reports failure, the error dialog is shown with true for
                    // the accept path and false for the decline path, and the process stops.
                    if (await AppEulaService.AcceptEulaAsync(eula.EulaUUID).ConfigureAwait(false))
                        return true;
                    await AppEulaService.ShowEulaActionErrorDialogAsync(true).ConfigureAwait(false);
                    return false;

                case ContentMessageDialogResult.Secondary:
                    // Declining takes a second confirmation. Only Primary on that dialog records the
                    // decline; any other answer returns null and does not end the process.
                    var declineResult = await AppEulaService.ShowDeclineTermsOfUseDialogAsync(eula);
                    if (declineResult == ContentMessageDialogResult.Primary)
                    {
                        if (await AppEulaService.DeclineEulaAsync(eula.EulaUUID).ConfigureAwait(false))
                        {
                            // The toast is awaited, so after a successful decline the next EULA
                            // appears only once the 5000 ms toast has finished.
                            await ShowToastNotificationAsync().ConfigureAwait(false);
                            return true;
                        }
                        await AppEulaService.ShowEulaActionErrorDialogAsync(false).ConfigureAwait(false);
                        return false;
                    }
                    return null;

                default:
                    // Any dialog result other than Primary or Secondary ends the process.
                    return false;
            }
        }

        private async Task<AppEulaInfo> ShowMultipleEulaDialogAsync(IReadOnlyList<AppEulaInfo> pendingEulas)
        {
            // A failure in the picker is logged and returned as null, which ProcessEulasAsync
            // treats as the user stopping.
            try
            {
                var eulaData = await AppEulaService.ShowMultipleEulaAsync(pendingEulas);
                return eulaData;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occurred while showing pending EULAs.");
                return null;
            }
        }

        private async Task UpdateBannerVisibilityAsync()
        {
            // The service flag and the bound property are both set from one count, so they cannot
            // disagree: any pending EULA keeps the banner visible.
            var pendingEulas = await AppEulaService.GetPendingEulasInfo().ConfigureAwait(false);
            AppEulaService.IsEulaUIBannerVisible = pendingEulas.Count > 0;
            IsBannerVisible = AppEulaService.IsEulaUIBannerVisible;
        }

        private async Task ShowToastNotificationAsync()
        {
            // The toast is shown, then hidden after CooldownMilliseconds (5000 ms); the caller
            // waits for the whole period.
            IsDeclineToastNotificationVisible = true;
            await Task.Delay(CooldownMilliseconds).ConfigureAwait(false);
            IsDeclineToastNotificationVisible = false;
        }
    }
}
