/*
 * Holds a list of pending EULAs and shows them six at a time through a pageable subset bound to
 * the view. Assigning PendingEulas resets to page 1; changing CurrentPage rebuilds PagedEulas,
 * raises change notifications for the page-derived properties and refreshes both commands.
 * Property writes go through the injected dispatcher's SafeAction. LoadPageData is the entry point
 * that replaces the whole list from any sequence.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    /// <summary>
    /// The application multiple eula view model.
    /// </summary>
    public class AppMultipleEulaViewModel : ObservableObject
    {
        /// <summary>
        /// Items per page, used both for slicing and for TotalPages; for example, 13 EULAs give
        /// Ceiling(13 / 6.0) = 3 pages, and an empty list gives 0 pages, so CanGoToNextPage is
        /// false.
        /// </summary>
        private const int PageSize = 6;
        private readonly ILogger<AppMultipleEulaViewModel> logger;
        private readonly IUIDispatcher uiDispatcher;
        private ObservableCollection<AppEulaInfo> pendingEulas = new();
        private ObservableCollection<AppEulaInfo> pagedEulas = new();
        private AppEulaInfo selectedEula;
        private int currentPage = 1;
        private bool isPreviewScreenVisible;
        public readonly IRelayCommand NextPageCommand;
        public readonly IRelayCommand PreviousPageCommand;

        /// <summary>
        /// Holds six entries, the same count as PageSize.
        /// </summary>
        public ObservableCollection<string> LoadingPlaceholders { get; } = new()
        {
            "",
            "",
            "",
            "",
            "",
            ""
        };

        /// <summary>
        /// Creates a new instance of the <see cref="AppMultipleEulaViewModel"/>.
        /// </summary>
        public AppMultipleEulaViewModel(ILogger<AppMultipleEulaViewModel> logger,
                                        IUIDispatcher uiDispatcher)
        {
            this.logger = logger;
            this.uiDispatcher = uiDispatcher;
            // The can-execute delegates read the page flags on each query, so
            // NotifyPageRelatedProperties must call NotifyCanExecuteChanged for bound controls to
            // re-check them.
            NextPageCommand = new RelayCommand(NextPage, () => CanGoToNextPage);
            PreviousPageCommand = new RelayCommand(PreviousPage, () => CanGoToPreviousPage);
        }

        /// <summary>
        /// Gets or sets collection of all pending EULAs.
        /// </summary>
        public ObservableCollection<AppEulaInfo> PendingEulas
        {
            get => this.pendingEulas;
            set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    // SetProperty returns false when the same instance is assigned again, so
                    // pagination is reset only for a different collection.
                    if (this.SetProperty(ref this.pendingEulas, value))
                    {
                        this.ResetPagination();
                    }
                });
            }
        }

        /// <summary>
        /// Gets collection of EULAs for current page.
        /// </summary>
        public ObservableCollection<AppEulaInfo> PagedEulas
        {
            get => this.pagedEulas;
            private set
            {
                this.uiDispatcher.SafeAction(() => { this.SetProperty(ref this.pagedEulas, value); });
            }
        }

        /// <summary>
        /// Sets or gets the selected eula of the view model.
        /// </summary>
        public AppEulaInfo SelectedEula
        {
            get => this.selectedEula;
            set
            {
                this.uiDispatcher.SafeAction(() => { this.SetProperty(ref this.selectedEula, value); });
            }
        }

        /// <summary>
        /// Gets current page number (1-based).
        /// </summary>
        public int CurrentPage
        {
            get => this.currentPage;
            private set
            {
                this.uiDispatcher.SafeAction(() =>
                {
                    // The paged slice and notifications run only when the page number actually
                    // changes.
                    if (this.SetProperty(ref this.currentPage, value))
                    {
                        this.UpdatePagedEulas();
                        this.NotifyPageRelatedProperties();
                    }
                });
            }
        }

        /// <summary>
        /// Gets total number of pages.
        /// </summary>
        public int TotalPages => (int)Math.Ceiling(this.PendingEulas.Count / (double)PageSize);

        /// <summary>
        /// Gets indicate whether we can go to next page.
        /// </summary>
        public bool CanGoToNextPage => this.CurrentPage < this.TotalPages;

        /// <summary>
        /// Gets indicate whether we can go to previous page.
        /// </summary>
        public bool CanGoToPreviousPage => this.CurrentPage > 1;

        /// <summary>
        /// Sets or gets whether preview screen is visible.
        /// </summary>
        public bool IsPreviewScreenVisible
        {
            get => this.isPreviewScreenVisible;
            set
            {
                try
                {
                    // Any exception thrown through the dispatcher call is logged here and not
                    // passed to the caller.
                    this.uiDispatcher.SafeAction(() => { this.SetProperty(ref this.isPreviewScreenVisible, value); });
                }
                catch (Exception exception)
                {
                    this.logger.LogError(exception, "Failed to set IsPreviewScreenVisible");
                }
            }
        }

        /// <summary>
        /// Loads data for the provided pending EULAs.
        /// </summary>
        public void LoadPageData(System.Collections.Generic.IEnumerable<AppEulaInfo> pendingEulas)
        {
            try
            {
                // The flag is true only while the new collection is being assigned; the finally
                // block clears it whether assignment succeeds or throws.
                this.IsPreviewScreenVisible = true;
                // The input is copied into a new collection, so the PendingEulas setter always
                // sees a different instance and resets pagination.
                this.PendingEulas = new ObservableCollection<AppEulaInfo>(pendingEulas);
                return;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to load pending EULAs");
                return;
            }
            finally
            {
                this.IsPreviewScreenVisible = false;
            }
        }

        private void UpdatePagedEulas()
        {
            // The slice is based on the 1-based page number; for example, page 2 skips 6 items and
            // takes items 7 to 12. The last page may hold fewer than six.
            var pageEulas = this.PendingEulas
                               .Skip((this.CurrentPage - 1) * PageSize)
                               .Take(PageSize)
                               .ToList();

            this.PagedEulas = new ObservableCollection<AppEulaInfo>(pageEulas);
        }

        private void NextPage()
        {
            // Repeats the can-execute check so a direct call cannot move past the last page.
            if (this.CanGoToNextPage)
            {
                this.CurrentPage++;
            }
        }

        private void PreviousPage()
        {
            // Keeps CurrentPage from going below 1.
            if (this.CanGoToPreviousPage)
            {
                this.CurrentPage--;
            }
        }

        private void NotifyPageRelatedProperties()
        {
            this.OnPropertyChanged(nameof(this.TotalPages));
            this.OnPropertyChanged(nameof(this.CanGoToNextPage));
            this.OnPropertyChanged(nameof(this.CanGoToPreviousPage));
            // Without these calls, bound buttons keep their old enabled state after a page change.
            this.NextPageCommand.NotifyCanExecuteChanged();
            this.PreviousPageCommand.NotifyCanExecuteChanged();
        }

        private void ResetPagination()
        {
            // If the page is already 1, this assignment changes nothing and the CurrentPage setter
            // skips its refresh.
            this.CurrentPage = 1;
            // Needed for the case above, because a new list on page 1 would otherwise leave
            // PagedEulas showing the old items.
            this.UpdatePagedEulas();
            // Recomputes TotalPages and the command states for the new list even when the page
            // number stayed at 1.
            this.NotifyPageRelatedProperties();
        }
    }
}
