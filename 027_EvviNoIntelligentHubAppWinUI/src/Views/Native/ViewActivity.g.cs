namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    /// <summary>
    /// ViewActivity
    /// </summary>
    public sealed partial class ViewActivity : global::Microsoft.UI.Xaml.Controls.Page
    {
        public ViewActivity()
        {
            this.InitializeComponent();
            this.ViewModel = EvviNo.IntelligentHub.App.WinUI.Resolver.ViewModelResolver.AutowireViewModel<EvviNo.IntelligentHub.App.Logic.ViewModels.Native.ViewActivityPageViewModel>(this);
            this.Loaded += this.Root_Loaded;
        }

        protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            var args = new EvviNo.Hub.Sdk.Navigation.NavigatedToEventArgs(e?.Content, e?.SourcePageType, Hub.Sdk.Navigation.NavigationType.New, true, e?.Parameter);
            this.ViewModel.HandleNavigatedTo(args);
        }

        protected override void OnNavigatedFrom(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            ViewModel?.Dispose();
        }

        public EvviNo.IntelligentHub.App.Logic.ViewModels.Native.ViewActivityPageViewModel ViewModel { get; set; }

        private void Root_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            this.ViewModel.LoadPageDataAsync().ConfigureAwait(false);
        }

        private void AppTileItem_InstallClicked(object sender, EvviNo.IntelligentHub.App.Logic.Models.Catalog.EntitlementTile e)
        {
            this.ViewModel.OnInstallClicked(e);
        }

        private void AppTileItem_UninstallClicked(object sender, EvviNo.IntelligentHub.App.Logic.Models.Catalog.EntitlementTile e)
        {
            this.ViewModel.OnUninstallClicked(e);
        }

        private void AppTileItem_ToggleFavoriteClicked(object sender, EvviNo.IntelligentHub.App.Logic.Models.Catalog.EntitlementTile e)
        {
            this.ViewModel.OnToggleFavoriteClicked(e);
        }

        private void AppTileItem_AppLaunchClicked(object sender, EvviNo.IntelligentHub.App.Logic.Models.Catalog.EntitlementTile e)
        {
            this.ViewModel.OnAppLaunchClicked(e);
        }

        private void AppTileItem_GoToAppDetailClicked(object sender, EvviNo.IntelligentHub.App.Logic.Models.Catalog.EntitlementTile e)
        {
            this.ViewModel.OnGoToAppDetailClicked(e);
        }

        private void Category_ListView_SelectionChanged(object sender, Microsoft.UI.Xaml.Controls.SelectionChangedEventArgs e)
        {
            var list = (sender as Microsoft.UI.Xaml.Controls.ListView);
            var selectedItem = list.SelectedItem as EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4.Category;
            if (selectedItem != null)
            {
                this.ViewModel.CategoryItemClicked(selectedItem);
                CategoriesBreadcrumbFlyout.Hide();
            }
        }

        private void OnGridViewSizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
        {
            var gridview = sender as Microsoft.UI.Xaml.Controls.GridView;

            if (gridview != null)
            {
                this.ViewModel.OnGridViewSizeChanged(gridview);

                int previousCount = 0;
                int currentCount = 1;
                while (AppCatalogContentContainer.ScrollableHeight == 0 && currentCount != previousCount)
                {
                    this.ViewModel.LoadCategoryAppsAsync(false);
                    currentCount = previousCount;
                    previousCount = gridview?.Items?.Count ?? 0;
                }
            }
        }

        private void OnGridViewContainerContentChanging(Microsoft.UI.Xaml.Controls.ListViewBase sender, Microsoft.UI.Xaml.Controls.ContainerContentChangingEventArgs args)
        {
            var gridview = sender as Microsoft.UI.Xaml.Controls.GridView;

            if (gridview == null)
            {
                return;
            }

            this.ViewModel.OnGridViewSizeChanged(gridview);
            gridview.UpdateLayout();
        }

        private void OnAppCatalogContentContainerViewChanged(object sender, Microsoft.UI.Xaml.Controls.ScrollViewerViewChangedEventArgs e)
        {
            var scroller = sender as Microsoft.UI.Xaml.Controls.ScrollViewer;

            if (scroller == null)
            {
                return;
            }

            var offsetPercentage = scroller.VerticalOffset / scroller.ScrollableHeight;

            if ((offsetPercentage >= 0.6 && offsetPercentage < 1) || offsetPercentage >= 1)
            {
                this.ViewModel.LoadCategoryAppsAsync(false);
            }
        }

        private void CategoryCaretButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            CategoriesBreadcrumbFlyout.ShowAt(CategoriesBreadcrumbButton);
        }
    }
}
