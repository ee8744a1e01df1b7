using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// Thinapp Package Content Dialig ViewModel
    /// </summary>
    public class ThinappPackageContentDialogViewModel : ObservableObject, IThinappPackageContentDialogViewModel
    {
        private bool doNotClose;
        private bool favoriteAllButtonEnabled;
        /// <summary>
        /// Event handler for closing dialog
        /// </summary>
        public event EventHandler OnCloseDialog;
        /// <summary>
        /// Sets DoNotClose value to prevent dialog from closing
        /// </summary>
        public bool DoNotClose
        {
            set => SetProperty(ref doNotClose, value);
            get => doNotClose;
        }
        /// <summary>
        /// The package to which this dialog coresponds to
        /// </summary>
        public Entitlement ThinappPackage { get; set; }
        /// <summary>
        /// Whether the favorite all button is enabled
        /// </summary>
        public bool FavoriteAllButtonEnabled
        {
            get => favoriteAllButtonEnabled;
            set
            {
                UiDispatcher.SafeAction(() => SetProperty(ref favoriteAllButtonEnabled, value));
            }
        }
        /// <summary>
        /// Contains the thinapps in an observable entitlementTile container
        /// </summary>
        public ObservableCollection<EntitlementTile> Thinapps { get; set; } = new ObservableCollection<EntitlementTile>();
        /// <summary>
        /// UIDispatcher
        /// </summary>
        public IUIDispatcher UiDispatcher { get; }
        private IAppActionService appActionService { get; set; }
        /// <summary>
        /// Interface for fetching entitlements in the Thinapps package
        /// </summary>
        private IThinAppPackageService thinAppPackageService { get; }
        /// <summary>
        /// Bindable to close, calls OnCloseClicked event handler
        /// </summary>
        public ICommand CloseCommand { get => new RelayCommand(OnCloseClicked); }
        /// <summary>
        /// Bindable to favoriting a group of Thinapps
        /// </summary>
        public ICommand FavoriteAllCommand { get; set; }
        private IExperienceManager experienceManager { get; }
        /// <summary>
        /// Contructor
        /// </summary>
        /// <param name="uiDispatcher"></param>
        /// <param name="thinAppPackageService"></param>
        /// <param name="experienceManager"></param>
        /// <param name="appActionService"></param>
        public ThinappPackageContentDialogViewModel(IUIDispatcher uiDispatcher,
            IThinAppPackageService thinAppPackageService,
            IExperienceManager experienceManager,
            IAppActionService appActionService)
        {
            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            Validator.ValidateObject(thinAppPackageService, nameof(thinAppPackageService));
            Validator.ValidateObject(experienceManager, nameof(experienceManager));
            Validator.ValidateObject(appActionService, nameof(appActionService));
            UiDispatcher = uiDispatcher;
            this.thinAppPackageService = thinAppPackageService;
            this.experienceManager = experienceManager;
            this.appActionService = appActionService;
            FavoriteAllCommand = new AsyncRelayCommand(OnFavoriteAllClicked);
        }
        /// <summary>
        /// Set the VM Thinapp Package Entitlement
        /// </summary>
        /// <param name="entitlement"></param>
        public void SetEntitlement(Entitlement entitlement)
        {
            ThinappPackage = entitlement;
        }
        /// <summary>
        /// Gets the underlying thinapps in the package, uses data service
        /// </summary>
        /// <returns></returns>
        public async Task LoadThinappsInPackageData()
        {
            // Task.Run moves the call off the calling thread; the loading itself still marshals
            // onto the UI dispatcher.
            await Task.Run(() => LoadThinappsInPackage());
        }
        /// <summary>
        /// Gets the Thinapps in the package from VIDM, updates UI
        /// </summary>
        /// <returns></returns>
        public async Task LoadThinappsInPackage()
        {
            await UiDispatcher.SafeActionAsync(async () =>
            {
                // Any null link in the response chain leaves items null; see the AddRange call
                // below for what a null sequence leads to.
                var items = (await thinAppPackageService.FectchThinappsInPackageAsync(ThinappPackage.AppsInPackageUrl))?._embedded?.entitlements;
                // Tiles are appended and never cleared first, so a second load of the same view
                // model lists each app twice.
                Thinapps.AddRange(items?.Select(e => new EntitlementTile()
                {
                    AppId = e.appId,
                    Name = e.name,
                    IsFavorite = e.favorite,
                    ThinApp = e.thinapp,
                    Type = e.type,
                    SubType = e.subType,
                    IconUrl = e._links.icon?.href ?? string.Empty,
                    FavoriteUrl = e._links.favorites?.href ?? string.Empty,
                    LaunchUrl = e._links.launch?.href ?? string.Empty
                }));

                // Runs after the tiles are added so the button state reflects the loaded list; an
                // empty list leaves the button disabled.
                UpdateFavoriteAllButtonEnabled();
            });
        }
        internal void OnCloseClicked()
        {
            // DoNotClose is cleared before the close event fires so handlers that read it see
            // false.
            DoNotClose = false; // Clicking X always closes, set to False
            Close();
        }

        internal void Close()
        {
            OnCloseDialog?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Thinapp launch click asynciupdate
        /// </summary>
        /// <param name="entitlement"></param>
        /// <returns></returns>
        public async Task OnAppLaunchClicked(EntitlementTile entitlement)
        {
            // Guards against a second launch while one is running; the flag is read here without
            // the dispatcher, so two rapid clicks on different threads can both pass.
            if (entitlement.IsLaunchInProgress)
            {
                return;
            }
            await UiDispatcher.SafeActionAsync(() => entitlement.IsLaunchInProgress = true);
            // ConfigureAwait(false) means the following code may resume off the UI thread, which
            // is why the flag is reset through the dispatcher.
            try
            {
                await appActionService.HandleAppLaunchAsync(entitlement).ConfigureAwait(false);
            }
            finally
            {
                // Runs even if the launch throws, so the tile is never left marked as launching.
                await UiDispatcher.SafeActionAsync(() => entitlement.IsLaunchInProgress = false);
            }
        }
        /// <summary>
        /// Favorites a thinapp
        /// </summary>
        /// <param name="entitlement"></param>
        /// <returns></returns>
        public async Task OnToggleFavoriteClicked(EntitlementTile entitlement)
        {
            // The new value is computed once and reused, so the UI and the service call agree even
            // if IsFavorite changes meanwhile.
            bool favorite = !entitlement.IsFavorite;
            // The tile is updated before the service call completes, so the UI shows the new state
            // at once; it is not rolled back if the call throws.
            UiDispatcher.SafeAction(() => entitlement.IsFavorite = favorite);
            await appActionService.ToggleFavoriteActionAsync(entitlement, favorite).ConfigureAwait(false);
            // After the ConfigureAwait(false) above this may run off the UI thread; the
            // FavoriteAllButtonEnabled setter dispatches its own update.
            UpdateFavoriteAllButtonEnabled();
        }
        /// <summary>
        /// Put all thinapps in the package as favorites, disable them from being favorited again
        /// </summary>
        /// <returns></returns>
        private async Task OnFavoriteAllClicked()
        {
            // Calls run one after another, each awaited, so a failure stops the loop and leaves
            // later apps unfavourited and the dialog open.
            foreach (var thinapp in Thinapps)
            {
                if (!thinapp.IsFavorite)
                {
                    // Inside this branch IsFavorite is false, so favorite is always true here.
                    bool favorite = !thinapp.IsFavorite;
                    UiDispatcher.SafeAction(() => thinapp.IsFavorite = favorite);
                    await appActionService.ToggleFavoriteActionAsync(thinapp, favorite).ConfigureAwait(false);
                }
            }
            UpdateFavoriteAllButtonEnabled();
            DoNotClose = false;
            Close();
        }

        private void UpdateFavoriteAllButtonEnabled()
        {
            // The button stays enabled while at least one app is not a favourite; with an empty
            // list it is disabled.
            FavoriteAllButtonEnabled = Thinapps.Any(thinapp => !thinapp.IsFavorite);
        }
        /// <summary>
        /// When a thinapp has been clicked within the package
        /// </summary>
        /// <param name="entitlement"></param>
        /// <returns></returns>
        public void OnGoToAppDetailClicked(EntitlementTile entitlement)
        {
            // The parameter keys "DetailApp" and "HomePage" must match what the detail page reads.
            NavigationParameters navParam = new NavigationParameters();
            navParam.Add("DetailApp", entitlement);
            navParam.Add("HomePage", HubExperiences.AppCatalogPage.Name);
            experienceManager.Navigate(HubExperiences.AppDetailPage.Name, navParam, false);
            DoNotClose = false;
            Close();
        }
    }
}
