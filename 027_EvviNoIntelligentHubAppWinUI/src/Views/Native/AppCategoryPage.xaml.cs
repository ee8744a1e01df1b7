/*
 * A WinUI page shows one category's app tiles and passes most user actions to an
 * AppCategoryPageViewModel. The view model is wired in the constructor and again on each
 * navigation, where it receives the navigation parameter, and it is disposed when the page is
 * left. Loading starts on Loaded, and more apps are requested when the grid has no scroll room or
 * the scroll position reaches 60% of the scrollable height. Picking a category in the breadcrumb
 * flyout either hands it to the view model (ActiveApps) or makes it the selected category, scrolls
 * to the top and reloads.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using CommunityToolkit.WinUI.Collections;
using System;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using System.Linq;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using static EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.App.WinUI.UserControls;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.WinUI.Views.Pages;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    public sealed partial class AppCategoryPage : Page
    {
        public AppCategoryPage()
        {
            this.InitializeComponent();
            this.ViewModel = ViewModelResolver.AutowireViewModel<AppCategoryPageViewModel>(this);
            this.Loaded += Root_Loaded;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The view model disposed in OnNavigatedFrom is replaced here before HandleNavigatedTo
            // uses it.
            this.ViewModel = ViewModelResolver.AutowireViewModel<AppCategoryPageViewModel>(this);

            // A null e yields null content, source type and parameter; NavigationType.None and
            // true are fixed values.
            NavigatedToEventArgs navigatedToEventArgs = new NavigatedToEventArgs(e?.Content, e?.SourcePageType, NavigationType.None, true, e?.Parameter);
            ViewModel.HandleNavigatedTo(navigatedToEventArgs);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            ViewModel?.Dispose();
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        public AppCategoryPageViewModel ViewModel { get; set; }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // The task is discarded, so the handler returns at once and exceptions from the load
            // are not observed here.
            _ = this.ViewModel.LoadPageDataAsync().ConfigureAwait(false);
        }

        private void AppTileItem_InstallClicked(object sender, EntitlementTile e)
        {
            ViewModel.OnInstallClicked(e);
        }

        private void AppTileItem_UninstallClicked(object sender, EntitlementTile e)
        {
            ViewModel.OnUninstallClicked(e);
        }

        private void AppTileItem_ToggleFavoriteClicked(object sender, EntitlementTile e)
        {
            ViewModel.OnToggleFavoriteClicked(e);
        }

        private void AppTileItem_AppLaunchClicked(object sender, EntitlementTile e)
        {
            ViewModel.OnAppLaunchClicked(e);
        }

        private void AppTileItem_HorizonLaunchClicked(object sender, HorizonLaunchEventArgs e)
        {
            ViewModel.OnHorizonLaunchClicked(e);
        }

        private void AppTileItem_GoToAppDetailClicked(object sender, EntitlementTile e)
        {
            ViewModel.OnGoToAppDetailClicked(e);
        }

        private void Category_ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;
            var selectedCategory = listView.SelectedItem as Category;

            // A null or non-Category selection does nothing.
            if (selectedCategory != null)
            {
                if (selectedCategory.name == "ActiveApps")
                {
                    ViewModel.CategoryItemClicked(selectedCategory);
                }
                else
                {
                    // The match is by name against the view model's own list, so SelectedCategory
                    // is that list's instance, or null if no name matches.
                    ViewModel.SelectedCategory = ViewModel.Categories.FirstOrDefault(c => c.name == selectedCategory.name);

                    // Jumps to the top with animation disabled so the reloaded list is shown from
                    // its start.
                    AppCatalogContentConstainer.ChangeView(0, 0, null, true);
                    _ = ViewModel.LoadPageDataAsync();
                    CategoriesBreadcrumbFlyout.Hide();
                }
            }
        }

        private void OnGridViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridView grid)
            {
                ViewModel.OnGridViewSizeChanged(grid);
            }

            // Starting the two counts at different values guarantees at least one load while there
            // is no scroll room. Each pass moves the previous count into newItemCount and reads
            // the current one, so the loop stops when two reads match, e.g. counts 20 then 20.
            var lastItemCount = 0;
            var newItemCount = 1;
            while (AppCatalogContentConstainer.ScrollableHeight == 0 && newItemCount != lastItemCount)
            {
                ViewModel.LoadCategoryAppsAsync(false);
                newItemCount = lastItemCount;
                lastItemCount = this.CategorySectionGridView.Items.Count;
            }
        }

        private void OnGridViewContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            var gridView = sender as GridView;

            if (gridView == null)
            {
                return;
            }

            // Recalculates tile layout for every container being prepared, then forces a
            // synchronous layout pass.
            ViewModel.OnGridViewSizeChanged(gridView);
            gridView.UpdateLayout();
        }

        private void OnAppCatalogContentContainerViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;

            if (scrollViewer == null)
            {
                return;
            }

            // At offset 0 with ScrollableHeight 0 the ratio is NaN, which fails every comparison
            // below; a positive offset over 0 gives infinity.
            var scrollOffset = scrollViewer.VerticalOffset / scrollViewer.ScrollableHeight;

            // Together the tests mean any ratio of at least 0.6 loads more, e.g. 300 of 500 (0.6)
            // loads while 250 of 500 (0.5) does not.
            if (scrollOffset >= 0.6 && 1 > scrollOffset || scrollOffset >= 1)
            {
                ViewModel.LoadCategoryAppsAsync(false);
            }
        }

        private void CategoryCaretButton_Click(object sender, RoutedEventArgs e)
        {
            CategoriesBreadcrumbFlyout.ShowAt(CategoriesBreadcrumbButton);
        }

        private void AppCategorySortingDropdownButton_SortOptionChanged(object sender, EventArgs e)
        {
            // The call is not awaited, so sorting runs on after the handler returns.
            this.ViewModel.SortEntitlementsAsync();
        }

        private void AppDisplayOrderChanged(object sender, AppDisplayOrderChangedEventArgs e)
        {
            // Requesting the order already in effect changes nothing.
            if (e.RequestedOrder == ViewModel.AppDisplayOrder)
            {
                return;
            }

            // The order in effect before the switch is written back into the event args, then the
            // requested order is applied.
            e.SelectedAppsOrder = ViewModel.AppDisplayOrder;
            ViewModel.SetAppDisplayOrder(e.RequestedOrder);
        }
    }
}
