/*
 * Connects the device detail page to its view model. On navigation the page resolves the view
 * model, wraps the navigation data into the SDK's event arguments and hands them over. Once
 * loaded, it asks the view model to load the page data. Grid view size, load and container events
 * all go to the view model's size handler and then refresh the grid layout.
 */
using System.Collections.Generic;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Media.Animation;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    public sealed partial class DeviceDetailPage : Page
    {
        /// <summary>
        /// Fixed five-element list that this class never changes.
        /// </summary>
        public List<int> PreviewDeviceActionItems { get; } = new List<int> { 1, 2, 3, 4, 5 };

        public DeviceDetailPage()
        {
            InitializeComponent();
            Loaded += Root_Loaded;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // A new view model is resolved on every navigation to this page.
            ViewModel = ViewModelResolver.AutowireViewModel<DeviceDetailPageViewModel>(this);

            // The navigation type is always Push, whatever the actual navigation mode; a null e
            // leaves content, source type and parameter null.
            var navArgs = new NavigatedToEventArgs(
            e?.Content,
            e?.SourcePageType,
            NavigationType.Push,
            true,
            e?.Parameter);

            ViewModel.HandleNavigatedTo(navArgs);
        }

        public DeviceDetailPageViewModel ViewModel { get; set; }

        private async void Root_Loaded(object sender, RoutedEventArgs e)
        {
            await Root_LoadedAsync().ConfigureAwait(false);
        }

        private async Task Root_LoadedAsync()
        {
            // The null check skips loading if the view model was never set.
            if (ViewModel != null)
            {
                // Nothing runs after this await, so the thread the continuation resumes on does
                // not matter here.
                await ViewModel.LoadDeviceDetailPageDataAsync().ConfigureAwait(false);
            }
        }

        private void OnGridViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridView gridView)
            {
                ViewModel?.OnGridViewSizeChanged(gridView);
                gridView.UpdateLayout();
            }
        }

        private void OnGridViewLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is GridView gridView)
            {
                // Null event arguments are acceptable because the size handler never reads them.
                OnGridViewSizeChanged(gridView, null);
            }
        }

        private void OnGridViewContainerContentChanging(
            ListViewBase sender,
            ContainerContentChangingEventArgs args)
        {
            if ((sender as GridView) is not GridView gridView)
            {
                return;
            }

            // Unlike the size handler, ViewModel is not null-checked here, so a null view model
            // throws and is swallowed along with any other exception.
            try
            {
                ViewModel.OnGridViewSizeChanged(gridView);
                gridView.UpdateLayout();
            }
            catch
            {
                // ignored
            }
        }
    }
}
