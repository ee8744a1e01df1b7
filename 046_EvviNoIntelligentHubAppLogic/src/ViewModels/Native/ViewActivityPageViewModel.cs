/*
 * Builds the activity page, which splits the selected category's entitlements into three tile
 * collections: active, failed and all others (completed). LoadPageDataAsync fetches the hub
 * categories and then LoadAppCategorySectionsAsync rebuilds all three collections from the
 * entitlement service. UpdateEntitlementAsync instead patches one entitlement in place, moving its
 * tile into the section that matches its status. Both paths wait on updateEntitlementsSemaphore
 * before touching the sections, release it in a finally block and then call RefreshProperties,
 * which hides the preview screen and raises change notifications for the computed visibility
 * flags. ClearCommand removes one section's entitlements from history and then reloads without the
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.IntelligentHub.App.Logic.Extensions;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Mappers;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class ViewActivityPageViewModel : AppCategoryPageViewModel
    {
        #region Declaration
        /// <summary>
        /// Reference at class level for the entitlement status service, used to remove entitlements from history.
        /// </summary>
        private IEntitlementStatusService entitlementStatusService { get; }

        /// <summary>
        /// True only when the preview is hidden and all three sections are empty; the last test,
        /// !(Count &gt; 0), is the same as Count &lt;= 0. For example, counts of 0 active, 0 failed
        /// and 2 completed give false.
        /// </summary>
        public bool IsEmptyState => !IsPreviewScreenVisible &&
                                        ActiveAppCategorySection.Count <= 0 &&
                                        FailedAppCategorySection.Count <= 0 &&
                                        !(CompletedAppCategorySection.Count > 0);
        /// <summary>
        /// These flags are computed and raise no notification of their own, so RefreshProperties
        /// raises them after each load or update; while the preview is visible all three are false.
        /// </summary>
        public bool HasActiveSection => !IsPreviewScreenVisible
            && ActiveAppCategorySection.Count > 0;

        public bool HasFailedSection => !IsPreviewScreenVisible
            && FailedAppCategorySection.Count > 0;

        public bool HasCompletedSection => !IsPreviewScreenVisible
            && CompletedAppCategorySection.Count > 0;

        /// <summary>
        /// Each section starts as an empty collection, so the Count checks in the flags have a
        /// collection to read before the first load.
        /// </summary>
        private ObservableCollection<EntitlementTile> activeAppCategorySection = new ObservableCollection<EntitlementTile>();
        public ObservableCollection<EntitlementTile> ActiveAppCategorySection
        {
            get => this.activeAppCategorySection;
            // The assignment and its PropertyChanged go through the UI dispatcher, because the
            // loader assigns new collections from continuations that may run off the UI thread
            // after ConfigureAwait(false).
            set => UiDispatcher.SafeAction(() =>
                {
                    SetProperty(ref this.activeAppCategorySection, value, nameof(this.ActiveAppCategorySection));
                });
        }

        private ObservableCollection<EntitlementTile> failedAppCategorySection = new ObservableCollection<EntitlementTile>();
        public ObservableCollection<EntitlementTile> FailedAppCategorySection
        {
            get => this.failedAppCategorySection;
            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref this.failedAppCategorySection, value, nameof(this.FailedAppCategorySection));
            });
        }

        private ObservableCollection<EntitlementTile> completedAppCategorySection = new ObservableCollection<EntitlementTile>();
        public ObservableCollection<EntitlementTile> CompletedAppCategorySection
        {
            get => this.completedAppCategorySection;
            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref this.completedAppCategorySection, value, nameof(this.CompletedAppCategorySection));
            });
        }

        /// <summary>
        /// Clear category based apps command
        /// </summary>
        public AsyncRelayCommand<ObservableCollection<EntitlementTile>> ClearCommand { get; set; }
        #endregion

        #region Constructor
        public ViewActivityPageViewModel(IMessenger messenger,
            IResourceLoader resourceLoader,
            IUIDispatcher uiDispatcher,
            IEntitlementService entitlementService,
            ISearchEntitlementsService searchEntitlementsService,
            IAppActionService appActionService,
            IExperienceManager experienceManager,
            IEntitlementStatusService entitlementStatusService,
            IAppEulaService appEulaService,
            IEnrollmentEulaService enrollmentEulaService,
            ILogger<ViewActivityPageViewModel> logger,
            IAppSettings appSettings)
            : base(messenger,
                  resourceLoader,
                  uiDispatcher,
                  entitlementService,
                  searchEntitlementsService,
                  appActionService,
                  experienceManager,
                  appEulaService,
                  enrollmentEulaService,
                  logger,
                  appSettings)
        {
            // The preview starts visible, so every flag reads false until the first load finishes
            // and RefreshProperties hides it.
            this.IsPreviewScreenVisible = true;
            this.entitlementStatusService = entitlementStatusService;
            // The command receives the section collection as its parameter, so one command can
            // clear any of the three sections.
            this.ClearCommand = new AsyncRelayCommand<ObservableCollection<EntitlementTile>>(this.ClearEntitlementAsync);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to load page required data
        /// </summary>
        /// <returns></returns>
        public override async Task LoadPageDataAsync()
        {
            var hubCategories = await this.EntitlementService.GetHubCategoriesAsync().ConfigureAwait(false);
            // A null category result becomes an empty collection rather than a null Categories.
            this.Categories = new ObservableCollection<EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category>(hubCategories ?? Enumerable.Empty<EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category>());
            // Passing true keeps the preview screen visible during the initial load.
            await this.LoadAppCategorySectionsAsync(true).ConfigureAwait(false);
            await this.CheckAndShowEnrollmentEulaBannerAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Provides data to view to populate all sections of app category
        /// </summary>
        /// <param name="showPreviewScreen">False will hide the preview screen, true will show it</param>
        /// <returns>Content with app category section</returns>
        public async Task LoadAppCategorySectionsAsync(bool showPreviewScreen)
        {
            // The preview flag is set before waiting on the semaphore, so it shows even while
            // another load or update still holds it.
            this.IsPreviewScreenVisible = showPreviewScreen;
            await this.updateEntitlementsSemaphore.WaitAsync();

            try
            {
                this.logger.LogInformation("Loading activity tab with , {ShowPreviewScreen}", showPreviewScreen);

                // Task.Run starts the service call on the thread pool. The resulting sequence is
                // enumerated three times, once by each section filter below.
                IEnumerable<Entitlement> entitlementsForACategory = await Task.Run(() => this.EntitlementService.GetEntitlementsForACategoryAsync(this.SelectedCategory));
                // The processor count is passed to WhenAllBatched as the limit for the
                // tile-mapping tasks. The three filters split the entitlements with no overlap:
                // active first, then failed among the inactive, then everything else. Active tiles
                // keep the service order, while failed and completed tiles are sorted newest
                // InstallDate first.
                var maxDegreeOfParallelism = Environment.ProcessorCount;

                // filter active entitlements
                this.ActiveAppCategorySection = new ObservableCollection<EntitlementTile>(
                    await entitlementsForACategory
                            .Where(e => e.Status.IsActive())
                            .Select(EntitlementTileMapper.MapFromAsync)
                            .WhenAllBatched(maxDegreeOfParallelism)
                            .ConfigureAwait(false)
                    );

                // filter failed entitlements
                this.FailedAppCategorySection = new ObservableCollection<EntitlementTile>(
                    await entitlementsForACategory
                            .Where(e => !e.Status.IsActive() && e.Status.Failed())
                            .OrderByDescending(e => e.InstallDate)
                            .Select(EntitlementTileMapper.MapFromAsync)
                            .WhenAllBatched(maxDegreeOfParallelism)
                            .ConfigureAwait(false));

                // filter completed entitlements
                this.CompletedAppCategorySection = new ObservableCollection<EntitlementTile>(
                        await entitlementsForACategory
                              .Where(e => !e.Status.IsActive() && !e.Status.Failed())
                              .OrderByDescending(e => e.InstallDate)
                              .Select(EntitlementTileMapper.MapFromAsync)
                               .WhenAllBatched(maxDegreeOfParallelism)
                               .ConfigureAwait(false));
            }
            finally
            {
                // Releasing in finally means that an exception during fetching or mapping does not
                // leave later loads and updates waiting forever.
                this.updateEntitlementsSemaphore.Release();
                // This also runs after a failed load, so the preview is hidden and the flags
                // reflect whatever sections were assigned.
                this.RefreshProperties();

            }
        }

        #endregion

        #region Private Methods

        protected override async Task UpdateEntitlementAsync(Entitlement entitlementObj)
        {
            // A null entitlement returns before the semaphore is taken, so it never needs a
            // release.
            if (entitlementObj == null)
            {
                return;
            }

            await this.updateEntitlementsSemaphore.WaitAsync();

            // This is started on the UI thread through a synchronous delegate. Its task is awaited
            // before the semaphore is released, so section updates finish first.
            async Task actionToBeInvoked()
            {

                // if the entitlement status is active
                if (entitlementObj.Status.IsActive())
                {
                    // The target section is chosen with the same order of tests as the load
                    // filters: active, else failed, else completed. The other two sections are
                    // passed for removal, so an incremental update and a full reload place a tile
                    // in the same section.
                    await UpdateSectionsAsync(this.ActiveAppCategorySection, this.FailedAppCategorySection, this.CompletedAppCategorySection, entitlementObj);
                }
                else if (entitlementObj.Status.Failed())
                {
                    await UpdateSectionsAsync(this.FailedAppCategorySection, this.ActiveAppCategorySection, this.CompletedAppCategorySection, entitlementObj);
                }
                else
                {
                    await UpdateSectionsAsync(this.CompletedAppCategorySection, this.ActiveAppCategorySection, this.FailedAppCategorySection, entitlementObj);
                }
            }


            try
            {
                Task updateTask = null;
                // The delegate given to SafeActionAsync is synchronous, so the task it starts is
                // captured in updateTask and awaited here. Without that await, the semaphore would
                // be released while the section changes were still running. If the delegate did
                // not run, updateTask stays null and nothing is awaited.
                await UiDispatcher.SafeActionAsync(() => { updateTask = actionToBeInvoked(); });
                if (updateTask != null)
                {
                    await updateTask;
                }
            }
            finally
            {
                this.updateEntitlementsSemaphore.Release();
                this.RefreshProperties();
            }
        }
        /// <summary>
        /// addSection is the section the entitlement belongs in; the two remove sections are the
        /// others, and either may be null.
        /// </summary>
        private static async Task UpdateSectionsAsync(
            ObservableCollection<EntitlementTile> addSection,
            ObservableCollection<EntitlementTile> removeSection1,
            ObservableCollection<EntitlementTile> removeSection2,
            Entitlement entitlementObj)
        {
            // Tiles are matched by AppId, and only the first match is used.
            var entitlementAlreadyDisplayedInSection1 = addSection.FirstOrDefault(e => e.AppId == entitlementObj.AppId);
            // When the tile is already in the target section, its fields are updated in place and
            // the other two sections are not searched in this branch.
            if (entitlementAlreadyDisplayedInSection1 != null)
            {
                // if its already present, then just change the entitlement status
                entitlementAlreadyDisplayedInSection1.IsFavorite = entitlementObj.Favorite;
                entitlementAlreadyDisplayedInSection1.Status = entitlementObj.Status;
                entitlementAlreadyDisplayedInSection1.DownloadProgress = entitlementObj.DownloadProgress;
                // The native launch status is awaited after the synchronous field updates, so
                // those fields change before the lookup finishes.
                entitlementAlreadyDisplayedInSection1.IsNativeLaunchable = await entitlementObj.GetNativeAppLaunchStatusAsync();
            }
            else
            {
                // if its new then add it in the section1
                if (entitlementObj.Type == "NATIVE" && entitlementObj.SubType != "THINAPP" &&
                    (entitlementObj.Status.IsActive() || entitlementObj.ShowInHistory))
                {
                    // A tile is added only for NATIVE entitlements whose SubType is not THINAPP
                    // and which are active or marked ShowInHistory. Inserting at index 0 puts it
                    // first, matching the newest-first order of the loaded sections. An
                    // entitlement that fails the check still has its tile removed from the other
                    // sections. For example, a failed native app with ShowInHistory false
                    // disappears from Active and is not added to Failed.
                    addSection.Insert(0, await EntitlementTileMapper.MapFromAsync(entitlementObj));
                }

                // Remove the app from section2 and section3, if app is added to section1
                var entitlementAlreadyDisplayedInSection2 = removeSection1?.FirstOrDefault(e => e.AppId == entitlementObj.AppId);
                // The ?. lookups above skip a null removal section, and this check skips a section
                // that has no matching tile.
                if (entitlementAlreadyDisplayedInSection2 != null)
                {
                    removeSection1.Remove(entitlementAlreadyDisplayedInSection2);
                }

                var entitlementAlreadyDisplayedInSection3 = removeSection2?.FirstOrDefault(e => e.AppId == entitlementObj.AppId);
                if (entitlementAlreadyDisplayedInSection3 != null)
                {
                    removeSection2.Remove(entitlementAlreadyDisplayedInSection3);
                }
            }
        }

        /// <summary>
        /// perform clear entitlement asynchronously
        /// </summary>
        /// <param name="categorySectionEntitlements"></param>
        /// <returns></returns>
        private async Task ClearEntitlementAsync(ObservableCollection<EntitlementTile> categorySectionEntitlements)
        {
            // A null or empty section returns early, with no service call and no reload.
            if (categorySectionEntitlements == null || categorySectionEntitlements.Count <= 0)
            {
                return;
            }

            // Each tile is turned into a new Entitlement that carries only AppId,
            // PackageFamilyName and VersionHash, which are the fields sent to identify the history
            // entries.
            await this.entitlementStatusService.RemoveEntitlementsFromHistoryAsync(categorySectionEntitlements.Select(e => new Entitlement()
            {
                AppId = e.AppId,
                PackageFamilyName = e.PackageFamilyName,
                VersionHash = e.VersionHash
            })).ConfigureAwait(false);

            // The reload passes false so no preview flashes, and it rebuilds the sections from the
            // service after the removal.
            await this.LoadAppCategorySectionsAsync(false).ConfigureAwait(false);
        }

        /// <summary>
        /// Hides the preview on every call before raising the four notifications, so the recomputed
        /// flags already see IsPreviewScreenVisible as false.
        /// </summary>
        private void RefreshProperties()
        {
            this.UiDispatcher.SafeAction(() =>
            {
                this.IsPreviewScreenVisible = false;
                this.OnPropertyChanged(nameof(IsEmptyState));
                this.OnPropertyChanged(nameof(HasActiveSection));
                this.OnPropertyChanged(nameof(HasFailedSection));
                this.OnPropertyChanged(nameof(HasCompletedSection));
            });
        }
        #endregion
    }
}
