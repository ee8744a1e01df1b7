using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    /// <summary>
    /// The favorite apps and, when the tenant allows them, the personal web link bookmarks.
    /// </summary>
    public sealed partial class FavoritesPage : Page
    {
        public FavoritesPage()
        {
            this.InitializeComponent();
            ViewModel = ViewModelResolver.AutowireViewModel<FavoritesPageViewModel>(this);
            this.Loaded += Root_Loaded;
            this.Unloaded += Root_UnLoaded;
        }

        /// <summary>
        /// Gets or sets viewModel for this page
        /// </summary>
        public FavoritesPageViewModel ViewModel { get; set; }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel == null)
            {
                this.ViewModel = ViewModelResolver.AutowireViewModel<FavoritesPageViewModel>(this);
                this.Bindings.Update();
            }

            // Not awaited: exceptions from the load are not observed here.
            _ = this.ViewModel.LoadPageDataAsync().ConfigureAwait(false);

            // Search and refresh are offered only once the page has loaded.
            this.PageHeader.IsEnabled = true;
        }

        private void Root_UnLoaded(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Dispose();
            this.ViewModel = null;
        }

        private void AppTileItem_InstallClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnInstallClicked(e);
        }

        private void AppTileItem_UninstallClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnUninstallClicked(e);
        }

        private void AppTileItem_RequestClicked(object sender, EntitlementTile e)
        {
            _ = this.ViewModel.OnRequestClickedAsync(e);
        }

        private void AppTileItem_ToggleFavoriteClicked(object sender, EntitlementTile e)
        {
            _ = this.ViewModel.OnToggleFavoriteClicked(e);
        }

        private void AppTileItem_AppLaunchClicked(object sender, EntitlementTile e)
        {
            _ = this.ViewModel.OnAppLaunchClicked(e);
        }

        private void AppTileItem_HorizonLaunchClicked(object sender, HorizonLaunchEventArgs e)
        {
            _ = this.ViewModel.OnHorizonLaunchClicked(e);
        }

        private void AppTileItem_GoToAppDetailClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnGoToAppDetailClicked(e);
        }

        private void GoToAppCatalogButton_Click(object sender, RoutedEventArgs e)
        {
            this.ViewModel.OnGoToAppCatalog();
        }

        private void FavoritesSortingDropdownButton_SortOptionChanged(object sender, EventArgs e)
        {
            _ = this.ViewModel.SortEntitlementsAsync();
        }

        /// <summary>
        /// One reorder mode serves both lists, as saving and cancelling handle both.
        /// </summary>
        private void FavoritesSortingDropdownButton_ReorderClicked(object sender, EventArgs e)
        {
            this.ViewModel.IsReorderEnabled = true;
            this.ViewModel.IsWeblinksReorderEnabled = true;
        }

        private void FavoritesSortingDropdownButton_SaveReordering(object sender, EventArgs e)
        {
            _ = this.ViewModel.OnReorderSaveClicked();
        }

        private void FavoritesSortingDropdownButton_CancelReordering(object sender, EventArgs e)
        {
            _ = this.ViewModel.OnReorderCancelClickedAsync();
        }

        private void AppDisplayOrderChanged(object sender, AppDisplayOrderChangedEventArgs e)
        {
            if (e.RequestedOrder == ViewModel.AppDisplayOrder)
            {
                return;
            }

            // Reports the current order back to the sender before switching.
            e.SelectedAppsOrder = ViewModel.AppDisplayOrder;
            ViewModel.SetAppDisplayOrder(e.RequestedOrder);
        }

        private void AddWebLinkButton_Click(object sender, RoutedEventArgs e)
        {
            _ = this.ViewModel.AddWebLinkClicked();
        }

        private void WeblinksGridView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e.ClickedItem is WebLinkTile webLinkTile)
            {
                _ = this.ViewModel.LaunchWeblinkTileClicked(webLinkTile);
            }
        }

        private void EditWebLinkItem_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is WebLinkTile webLinkTile)
            {
                _ = this.ViewModel.EditWebLinkClicked(webLinkTile);
            }
        }

        private void RemoveWebLinkItem_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as FrameworkElement)?.DataContext is WebLinkTile webLinkTile)
            {
                _ = this.ViewModel.RemoveWebLinkClicked(webLinkTile);
            }
        }
    }
}
