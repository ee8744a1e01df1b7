/*
 * Backs an application's detail page: it receives an entitlement tile through navigation, loads
 * that app's details and stored entitlement, and exposes flags that decide which sections, buttons
 * and banners the view shows. Setting Entitlement starts LoadPageDataAsync, and
 * HandleNavigatedToAsync then computes the launch-button flag, so the tile must be assigned before
 * either step reads it. Commands route user actions (launch, install, uninstall, request, rate,
 * feedback, go back) to the app action service or to base-class handlers. Status updates from the
 * base class flow into UpdateEntitlementAsync, and a screenshot carousel keeps its index, URL and
 * arrow-button flags in step through the CurrentScreenshotIndex setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Contract.FeatureFlag;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// View model for one app's detail page; most bound flags are marshalled through
    /// UiDispatcher.SafeAction so that they can be set from background continuations after
    /// ConfigureAwait(false).
    /// </summary>
    public class AppDetailPageViewModel : PageViewModelBase
    {
        #region PrivateMembers
        readonly IAppSettings appSettings;
        /// <summary>
        /// Backing field for ShowLaunchButton; it starts hidden until GetShowLaunchButtonAsync
        /// decides otherwise.
        /// </summary>
        private bool showLaunchButton = false;
        readonly ILogger<AppDetailPageViewModel> logger;
        readonly IAppActionService appActionService;
        readonly IAppDetailsService appDetailsService;
        readonly ILauncherService launcherService;
        /// <summary>
        /// Page key read from the "HomePage" navigation parameter; when it is null or empty, the
        /// back command returns through navigation history instead.
        /// </summary>
        private string homePage;
        #endregion


        #region Public Properties
        public bool ShowLaunchButton
        {
            get { return showLaunchButton; }

            set { UiDispatcher.SafeAction(() => SetProperty(ref showLaunchButton, value)); }
        }
        /// <summary>
        /// Computed on every read from the current tile, so reading it while Entitlement is null
        /// throws.
        /// </summary>
        public bool ShowViewButton
        {
            get { return Entitlement.ThinappPackage; }
        }
        /// <summary>
        /// Requires the favorites feature flag and a tile that is not a Thinapp package, which is
        /// the opposite of the case that shows the view button.
        /// </summary>
        public bool ShowFavoriteButton
        {
            get { return (FeatureConstants.FavoriteEnabled && !Entitlement.ThinappPackage); }
        }
        public EntitlementTile Entitlement
        {
            get { return entitlement; }
            // Assigning a tile starts a full page load without awaiting it, so callers continue
            // while details are fetched.
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref entitlement, value));
                LoadPageDataAsync().ConfigureAwait(false);
            }
        }
        private EntitlementTile entitlement;
        /// <summary>
        /// Unlike most flags here, this setter calls SetProperty directly, without going through
        /// the UI dispatcher.
        /// </summary>
        public int AppRating { get => appRating; set => SetProperty(ref appRating, value); }
        private int appRating;
        public AppDetails AppDetails
        {
            get => appDetails; set => SetProperty(ref appDetails, value);
        }
        private AppDetails appDetails;

        public bool ShowResetInfoBar
        {
            get => showResetInfoBar;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showResetInfoBar, value));
            }
        }
        private bool showResetInfoBar;

        public bool ShowSuccessMessage
        {
            get => showSuccessMessage;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showSuccessMessage, value));
            }
        }
        private bool showSuccessMessage;

        public bool ShowSupportSection
        {
            get => showSupportSection;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showSupportSection, value));
            }
        }
        private bool showSupportSection;

        public bool ShowAppRatingsSection
        {
            get => showAppRatingsSection;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showAppRatingsSection, value));
            }
        }
        private bool showAppRatingsSection;

        public bool ShowServerErrorState
        {
            get => showServerErrorState;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showServerErrorState, value));
            }
        }
        private bool showServerErrorState;


        public bool ShowAppDetailPreview
        {
            get => showAppDetailPreview;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showAppDetailPreview, value));
            }
        }
        private bool showAppDetailPreview;
        // Stores all screenshots for the current application (when opening carousel)
        public List<ScreenshotLink> CurrentScreenshots
        {
            get => currentScreenshots;
            set
            {
                SetProperty(ref currentScreenshots, value);
            }
        }
        private List<ScreenshotLink> currentScreenshots;

        // Currently selected / displayed screenshot index
        public int CurrentScreenshotIndex
        {
            get => currentScreenshotIndex;
            set
            {
                // SetProperty returns true only when the value actually changes, so assigning the
                // same index skips both updates below.
                if (SetProperty(ref currentScreenshotIndex, value))
                {
                    UpdateCurrentScreenshotUrl();
                    UpdateNavigationButtonsState();
                }
            }
        }
        private int currentScreenshotIndex;

        // UI state for carousel navigation buttons
        public bool CanNavigatePrevious
        {
            get => canNavigatePrevious;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref canNavigatePrevious, value));
            }
        }
        private bool canNavigatePrevious;

        public bool CanNavigateNext
        {
            get => canNavigateNext;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref canNavigateNext, value));
            }
        }
        private bool canNavigateNext;

        // Currently displayed screenshot URL (updated when index changes)
        public string CurrentScreenshotUrl
        {
            get => currentScreenshotUrl;
            set
            {
                SetProperty(ref currentScreenshotUrl, value);
            }
        }
        private string currentScreenshotUrl;

        // Scroll button visibility in the from of screenshot previews horizontal scroll gallery
        public bool ShowScreenshotScrollBackButton
        {
            get => showScreenshotScrollBackButton;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showScreenshotScrollBackButton, value));
            }
        }
        private bool showScreenshotScrollBackButton;
        public bool ShowScreenshotScrollForwardButton
        {
            get => showScreenshotScrollForwardButton;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref showScreenshotScrollForwardButton, value));
            }
        }
        private bool showScreenshotScrollForwardButton;

        // Commands for Navigate screenshots in carousel
        public RelayCommand NavigatePreviousScreenshotCommand { get; set; }
        public RelayCommand NavigateNextScreenshotCommand { get; set; }

        public RelayCommand AppDetailGoBackCommand { get; set; }
        public AsyncRelayCommand<string> HorizonLaunchCommand { get; set; }
        public AsyncRelayCommand ResetHorizonDesktopCommand { get; set; }
        public AsyncRelayCommand AppLaunchCommand { get; set; }
        public AsyncRelayCommand ThinappPackageViewCommand { get; set; }
        public AsyncRelayCommand InstallCommand { get; set; }
        public AsyncRelayCommand RequestCommand { get; set; }
        public AsyncRelayCommand UninstallCommand { get; set; }
        public RelayCommand AppDetailFeedbackCommand { get; set; }
        public RelayCommand<string> ScreenshotTappedCommand { get; set; }

        /// <summary>
        /// Set to true by OnScreenshotTapped once the carousel state has been prepared, so the view
        /// opens the dialog on an already chosen image.
        /// </summary>
        public bool ShouldShowScreenshotDialog
        {
            get => shouldShowScreenshotDialog;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref shouldShowScreenshotDialog, value));
            }
        }
        private bool shouldShowScreenshotDialog;

        #endregion


        #region Constructor
        public AppDetailPageViewModel(ILogger<AppDetailPageViewModel> logger,
            IMessenger messenger,
            IResourceLoader resourceLoader,
            IUIDispatcher uiDispatcher,
            IEntitlementService entitlementService,
            ISearchEntitlementsService searchEntitlementsService,
            IAppDetailsService appDetailsService,
            IExperienceManager experienceManager,
            IAppActionService appActionService,
            ILauncherService launcherService,
            IAppEulaService appEulaService,
            IEnrollmentEulaService enrollmentEulaService,
            IAppSettings appSettings) : base(messenger, resourceLoader, uiDispatcher, entitlementService, searchEntitlementsService, appActionService, experienceManager, appEulaService, enrollmentEulaService, logger, appSettings)
        {
            // Only these four dependencies are checked here; the remaining ones are stored or
            // passed to the base class as given.
            Validator.ValidateObject(logger, "logger");
            Validator.ValidateObject(experienceManager, "experienceManager");
            Validator.ValidateObject(appActionService, "appActionService");
            Validator.ValidateObject(launcherService, "launcherService");
            this.logger = logger;
            this.appActionService = appActionService;
            this.appDetailsService = appDetailsService;
            this.launcherService = launcherService;
            this.appSettings = appSettings;
            AppDetailGoBackCommand = new RelayCommand(() => AppDetailGoBackCommandClick());
            HorizonLaunchCommand = new AsyncRelayCommand<string>(HorizonLaunchCommandClicked);
            ResetHorizonDesktopCommand = new AsyncRelayCommand(ResetHorizonDesktopCommandClicked);
            AppLaunchCommand = new AsyncRelayCommand(OnAppLaunchClicked);
            InstallCommand = new AsyncRelayCommand(InstallCommandClicked);
            RequestCommand = new AsyncRelayCommand(RequestCommandClickedAsync);
            UninstallCommand = new AsyncRelayCommand(UninstallCommandClicked);
            AppDetailFeedbackCommand = new RelayCommand(AppDetailFeedbackCommandClicked);
            ThinappPackageViewCommand = new AsyncRelayCommand(ThinappPackageViewCommandClicked);
            NavigatePreviousScreenshotCommand = new RelayCommand(NavigateToPreviousScreenshot);
            NavigateNextScreenshotCommand = new RelayCommand(NavigateToNextScreenshot);
            ScreenshotTappedCommand = new RelayCommand<string>(OnScreenshotTapped);
            // Runs after every field and command is assigned, so any handler it hooks up can use
            // them.
            RegisterForEvents();
        }

        #endregion


        #region Public Methods
        /// <summary>
        /// Async void so that it can serve as a navigation handler, which means callers cannot
        /// await it and exceptions thrown here are not returned to them.
        /// </summary>
        public virtual async void HandleNavigatedToAsync(NavigatedToEventArgs e)
        {
            // When the parameter is not a NavigationParameters instance, the tile and home page
            // stay as they were, and only the launch button is recomputed.
            if (e?.Parameter is NavigationParameters)
            {
                var parameters = e.Parameter as NavigationParameters;
                if (parameters != null)
                {
                    // This assignment goes through the Entitlement setter, which starts loading
                    // the page data.
                    Entitlement = parameters.GetValue<EntitlementTile>("DetailApp");
                    // TryGetValue leaves homePage unset when the key is absent, which makes the
                    // back command use history navigation.
                    parameters.TryGetValue<string>("HomePage", out homePage);
                }
            }
            await GetShowLaunchButtonAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the launch button only for tiles that are neither IsHorizonApp nor ThinappPackage;
        /// for MDM tiles it also asks the action service whether the native app can be launched,
        /// while non-MDM tiles skip that call because of short-circuit evaluation.
        /// </summary>
        public async Task GetShowLaunchButtonAsync()
        {
            try
            {
                // Example: a non-MDM native tile gives true without any service call, while an MDM
                // tile gives whatever CanLaunchNativeInternalAppAsync returns.
                ShowLaunchButton = !Entitlement.IsHorizonApp && !Entitlement.ThinappPackage &&
                    (!Entitlement.IsMdmEntitlement || await appActionService.CanLaunchNativeInternalAppAsync(Entitlement));
            }

            catch (Exception ex)
            {
                logger?.LogDebug(ex, nameof(GetShowLaunchButtonAsync));
                // Any failure, including a null Entitlement or a throwing service call, hides the
                // button instead of propagating the exception.
                ShowLaunchButton = false;
            }
        }

        /// <summary>
        /// Fetches the details and the stored entitlement one after the other, applies them on the
        /// UI thread, then runs the EULA checks; any exception switches the page to its
        /// server-error state.
        /// </summary>
        public async override Task LoadPageDataAsync()
        {
            // Turned on for the whole load and turned off in the finally block, so the preview
            // placeholder covers every outcome.
            ShowAppDetailPreview = true;
            try
            {
                // With no tile, nothing is fetched and only the flags in the finally block change.
                if (Entitlement != null)
                {
                    var details = await appDetailsService.GetAppDetailsAsync(Entitlement.AppId).ConfigureAwait(false);
                    var storeEntitlement = await EntitlementService.GetEntitlementAsync(Entitlement.AppId).ConfigureAwait(false);
                    // Prefers the stored entitlement's IconPath and falls back to the tile's own
                    // IconUrl when there is no stored entitlement or it has no path.
                    var iconUrl = storeEntitlement?.IconPath ?? Entitlement?.IconUrl;
                    await UiDispatcher.SafeActionAsync(() =>
                    {
                        AppDetails = details;
                        // The support section appears when at least one of email, phone or creator
                        // is non-blank; a null details object hides it.
                        ShowSupportSection = !string.IsNullOrWhiteSpace(details?.SupportEmail) || !string.IsNullOrWhiteSpace(details?.SupportPhone) || !string.IsNullOrWhiteSpace(details?.Creator);
                        // A null details object counts as no error here; only an explicit HasError
                        // shows the error state.
                        ShowServerErrorState = details?.HasError ?? false;
                        var isAppTitanTypes = Entitlement.SubType == "TITANAPPLICATION" || Entitlement.SubType == "TITANDESKTOP";
                        // Ratings follow the tenant setting, but are always hidden for the two
                        // subtypes checked above.
                        ShowAppRatingsSection = appSettings.TenantCustomizationResponse.AppRatingEnabled && !isAppTitanTypes;
                        Entitlement.IconUrl = iconUrl;

                    });
                    // The EULA prompts run only after the details reach the UI, and both are
                    // skipped when an earlier step throws.
                    await ShowPendingEulaAsync().ConfigureAwait(false);
                    await CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, nameof(LoadPageDataAsync));
                ShowServerErrorState = true;
            }
            finally
            {
                // The finally block clears both the refresh flag and the preview flag even when
                // loading throws.
                RefreshInProgress = false;
                ShowAppDetailPreview = false;
            }
        }

        /// <summary>
        /// Passes every hub category whose name matches exactly to CategoryItemClicked; no match
        /// does nothing, and duplicate names trigger the handler once per match.
        /// </summary>
        public async Task GetCategoryEntitlementAndDisplayAsync(string categoryName)
        {
            var entitlements = await EntitlementService.GetHubCategoriesAsync().ConfigureAwait(false);
            foreach (var category in entitlements.Where(c => c.name == categoryName))
            {
                CategoryItemClicked(category);
            }
        }

        /// <summary>
        /// Treats CurrentUserAppRating as -1 for disliked, 0 for none and 1 for liked, and adjusts
        /// the like and dislike counts so that they match the new state before sending it to the
        /// service.
        /// </summary>
        public async Task UpdateAppRatingAsync(bool currentUserAppRating)
        {
            await UiDispatcher.SafeActionAsync(() =>
            {
                // Pressing like toggles it: example, with the rating at -1, Likes 10 and Dislikes
                // 3, the result is rating 1, Likes 11 and Dislikes 2; pressing like again gives
                // rating 0 and Likes 10.
                if (currentUserAppRating)
                {
                    switch (appDetails.CurrentUserAppRating)
                    {
                        //When a user has already disliked
                        case -1:
                            appDetails.CurrentUserAppRating = 1;
                            appDetails.AppRatingStats.Dislikes -= 1;
                            appDetails.AppRatingStats.Likes += 1;
                            break;
                        //When a user reacts for the first time
                        case 0:
                            appDetails.CurrentUserAppRating = 1;
                            appDetails.AppRatingStats.Likes += 1;
                            break;
                        //When a user has already liked
                        default:
                            appDetails.CurrentUserAppRating = 0;
                            appDetails.AppRatingStats.Likes -= 1;
                            break;
                    }
                }
                else
                {
                    // Pressing dislike mirrors the like branch: example, with the rating at 1,
                    // Likes 5 and Dislikes 2, the result is rating -1, Likes 4 and Dislikes 3.
                    switch (appDetails.CurrentUserAppRating)
                    {
                        //When a user reacts for the first time
                        case 0:
                            appDetails.CurrentUserAppRating = -1;
                            appDetails.AppRatingStats.Dislikes += 1;
                            break;
                        //When a user has already liked
                        case 1:
                            appDetails.CurrentUserAppRating = -1;
                            appDetails.AppRatingStats.Dislikes += 1;
                            appDetails.AppRatingStats.Likes -= 1;
                            break;
                        //When a user has already disliked
                        default:
                            appDetails.CurrentUserAppRating = 0;
                            appDetails.AppRatingStats.Dislikes -= 1;
                            break;
                    }
                }
            });
            // Runs after the dispatcher action, so the service receives the rating that was just
            // computed.
            await appActionService.ToggleAppRatingsAsync(entitlement, appDetails.CurrentUserAppRating);
        }

        /// <summary>
        /// Executes the reset Horizon desktop operation for the current entitlement.
        /// </summary>
        /// <remarks>This method updates the UI state to reflect whether the reset operation was
        /// successful. The caller should ensure that the entitlement is valid before invoking this method.</remarks>
        /// <returns>A task that represents the asynchronous reset operation.</returns>
        private async Task ResetHorizonDesktopCommandClicked()
        {
            var result = await appActionService.ResetHorizonDesktopAsync(Entitlement).ConfigureAwait(false);
            // The info bar appears whether or not the reset succeeded; this flag chooses which
            // outcome it reports, and OnInfoBarClosed hides it again.
            ShowSuccessMessage = result;
            ShowResetInfoBar = true;
        }

        /// <summary>
        /// Handles the event raised when the informational bar is closed and updates the visibility state
        /// accordingly.
        /// </summary>
        public void OnInfoBarClosed()
        {
            ShowResetInfoBar = false;
        }

        /// <summary>
        /// Refreshes the current page and updates the refresh state asynchronously.
        /// </summary>
        /// <remarks>This method sets the refresh in progress indicator to true before loading the page
        /// data and resets it to false after the operation completes. It is typically called in response to a user
        /// interface refresh action.</remarks>
        /// <param name="sender">The source of the event that triggered the refresh. This is typically the object that raised the event.</param>
        /// <param name="args">The event data associated with the refresh event.</param>
        /// <returns>A task that represents the asynchronous refresh operation.</returns>
        public async override Task RefreshClickedAsync(object sender, Microsoft.UI.Xaml.RoutedEventArgs args)
        {
            // LoadPageDataAsync also clears this flag in its finally block, so the flag is already
            // false when the await returns.
            RefreshInProgress = true;
            await LoadPageDataAsync().ConfigureAwait(false);
            RefreshInProgress = false;
        }
        #endregion


        #region Private Methods
        private async Task OnAppLaunchClicked()
        {
            // Passes the current tile to the base-class launch handler.
            await base.OnAppLaunchClicked(Entitlement).ConfigureAwait(false);
        }

        private async Task HorizonLaunchCommandClicked(string clientType)
        {
            // The command parameter, a client type string from the view, travels with the tile to
            // the base handler as LaunchType.
            var horizonLaunchData = new HorizonLaunchEventArgs()
            {
                Entitlement = Entitlement,
                LaunchType = clientType
            };
            await base.OnHorizonLaunchClicked(horizonLaunchData);
        }

        private async Task InstallCommandClicked()
        {
            // Install applies only to MDM entitlements; for any other tile the command does
            // nothing.
            if(Entitlement.IsMdmEntitlement)
              await appActionService.InstallActionAsync(Entitlement).ConfigureAwait(false);
        }

        private async Task RequestCommandClickedAsync()
        {
            await base.OnRequestClickedAsync(entitlement);
        }

        private async Task UninstallCommandClicked()
        {
            // Uninstall checks IsMdmApp, not IsMdmEntitlement as install does, and hides the
            // launch button once the uninstall call returns.
            if (Entitlement.IsMdmApp)
            {
                await appActionService.UninstallActionAsync(Entitlement).ConfigureAwait(false);
                ShowLaunchButton = false;
            }
        }

        private async Task ThinappPackageViewCommandClicked()
        {
            // The Thinapp view action goes through the same launch path as a normal app launch.
            await appActionService.HandleAppLaunchAsync(Entitlement).ConfigureAwait(false);
        }

        /// <summary>
        /// Goes back through history by default, or navigates straight to the page key passed as
        /// "HomePage" when one was given.
        /// </summary>
        private void AppDetailGoBackCommandClick()
        {
            if (string.IsNullOrEmpty(homePage))
            {
                Experience.GoBack();
                return;
            }

            ExperienceManager.Navigate(homePage, null, false);
        }

        private void AppDetailFeedbackCommandClicked()
        {
            try
            {
                // A null AppDetails throws here, and a malformed address makes the Uri constructor
                // throw; both end in the catch, which logs the error.
                string feedbackEmail = AppDetails.SupportEmail;
                Uri feedbackUri = new Uri("mailto:" + feedbackEmail);
                // The returned task is not awaited, so a failure while launching does not reach
                // this catch.
                launcherService.LaunchUriAsync(feedbackUri);
            }
            catch (Exception ex)
            {
                logger?.LogError(ex, nameof(AppDetailFeedbackCommandClicked));
            }

        }

        /// <summary>
        /// Copies status, progress, favorite and launchability from a changed stored entitlement
        /// onto the tile, but only when the AppIds match and both objects exist.
        /// </summary>
        protected async override Task UpdateEntitlementAsync(EvviNo.IntelligentHub.Storage.Contract.Models.Entitlement entitlementObj)
        {
            try
            {
                if (entitlementObj == null || Entitlement == null)
                {
                    return;
                }
                if (Entitlement.AppId == entitlementObj.AppId)
                {
                    await UiDispatcher.SafeActionAsync(async () =>
                    {
                        // The tile's fields are changed inside the dispatcher action so that
                        // bindings observe the change on the UI thread.
                        Entitlement.Status = entitlementObj.Status;
                        Entitlement.DownloadProgress = entitlementObj.DownloadProgress;
                        Entitlement.IsFavorite = entitlementObj.Favorite;
                        Entitlement.IsNativeLaunchable = await entitlementObj.GetNativeAppLaunchStatusAsync();
                        // Any of these five statuses, including Uninstalled and
                        // UninstallPending, re-runs the full launch-button rule; other
                        // statuses leave the button as it was.
                        bool showLaunchButton = Entitlement.Status == ApplicationInstallStatus.Installed ||
                                                Entitlement.Status == ApplicationInstallStatus.Installed ||
                                                Entitlement.Status == ApplicationInstallStatus.Completed ||
                                                Entitlement.Status == ApplicationInstallStatus.Uninstalled ||
                                                Entitlement.Status == ApplicationInstallStatus.UninstallPending;
                        // Recomputes the launch-button flag with the full rule from
                        // GetShowLaunchButtonAsync instead of deciding from the status alone.
                        if (showLaunchButton)
                        {
                            await GetShowLaunchButtonAsync();
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed update leaves the tile partly
                // updated.
                logger?.LogError(ex, nameof(UpdateEntitlementAsync));
            }
        }

        /// <summary>
        /// Prepares the carousel for the tapped image: it loads the screenshot list, picks the
        /// matching index, and refreshes the URL and the arrow buttons.
        /// </summary>
        public void ShowScreenshotViewer(string clickedImageUrl)
        {
            var screenshots = AppDetails?.Links?.Screenshots;
            // With no screenshots, the carousel state stays as it was.
            if (screenshots == null || screenshots.Count == 0)
            {
                return;
            }

            // Find index of clicked image; if not found, default to 0
            int index = screenshots.FindIndex(s => s.Href == clickedImageUrl);
            // Example: a URL that is not in the list opens the carousel on the first screenshot.
            if (index < 0) index = 0;

            CurrentScreenshots = screenshots;
            CurrentScreenshotIndex = index;
            // Called explicitly because the index setter skips its updates when the index is
            // unchanged, and the list itself may be new.
            UpdateCurrentScreenshotUrl();
            UpdateNavigationButtonsState();
        }

        private void OnScreenshotTapped(string imageUrl)
        {
            // Null or empty URLs are ignored and the dialog stays closed.
            if (string.IsNullOrEmpty(imageUrl))
            {
                return;
            }
            ShowScreenshotViewer(imageUrl);
            ShouldShowScreenshotDialog = true;
        }

        private void NavigateToPreviousScreenshot()
        {
            // Lower bound: at index 0 the command does nothing.
            if (CurrentScreenshotIndex > 0) CurrentScreenshotIndex--;
        }

        private void NavigateToNextScreenshot()
        {
            // Upper bound: with 5 screenshots, index 4 is the last one reachable, and a null list
            // blocks moving forward.
            if (CurrentScreenshots != null && CurrentScreenshotIndex < CurrentScreenshots.Count - 1) CurrentScreenshotIndex++;
        }

        /// <summary>
        /// Copies the Href of the selected screenshot into CurrentScreenshotUrl; an index out of
        /// range leaves the previous URL in place.
        /// </summary>
        private void UpdateCurrentScreenshotUrl()
        {
            // Ensure list exists and index is within range
            if (CurrentScreenshots == null || CurrentScreenshots.Count == 0)
            {
                return;
            }

            if (CurrentScreenshots != null && CurrentScreenshotIndex >= 0 && CurrentScreenshotIndex < CurrentScreenshots.Count)
            {
                CurrentScreenshotUrl = CurrentScreenshots[CurrentScreenshotIndex].Href;
            }
        }

        private void UpdateNavigationButtonsState()
        {
            CanNavigatePrevious = CurrentScreenshotIndex > 0;
            // Example: with a single screenshot at index 0, both arrows are disabled.
            CanNavigateNext = CurrentScreenshots != null && CurrentScreenshotIndex < CurrentScreenshots.Count - 1;
        }

        /// <summary>
        /// Uses a one-pixel tolerance at each end: with scrollableWidth 300, an offset of 0.5 hides
        /// the back button, and an offset of 299.5 hides the forward button because 299.5 is not
        /// below 299.
        /// </summary>
        public void UpdateScrollButtonVisibility(double horizontalOffset, double scrollableWidth)
        {
            ShowScreenshotScrollBackButton = horizontalOffset > 1;
            ShowScreenshotScrollForwardButton = horizontalOffset < scrollableWidth - 1;
        }

        /// <summary>
        /// Initial state before any scrolling: the back button is hidden, and the forward button
        /// appears only when content overflows, meaning scrollableWidth is above 0.
        /// </summary>
        public void InitializeScrollButtons(double scrollableWidth)
        {
            ShowScreenshotScrollBackButton = false;
            ShowScreenshotScrollForwardButton = scrollableWidth > 0;
        }

        #endregion
    }
}
