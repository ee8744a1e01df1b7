using Microsoft.UI.Xaml.Navigation;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Views.Common;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    /// <summary>
    /// Shows the apps matching the search the page header triggered; the tile handlers come from
    /// PageBase.
    /// </summary>
    public sealed partial class AppSearchPage : PageBase
    {
        public AppSearchPage()
        {
            this.InitializeComponent();
            SetViewModel<AppSearchPageViewModel>();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The "Search" parameter carries the query; setting it starts the search.
            var navigatedToEventArgs = new NavigatedToEventArgs(e?.Content, e?.SourcePageType, NavigationType.None, true, e?.Parameter);
            GetViewModel<AppSearchPageViewModel>().HandleNavigatedToAsync(navigatedToEventArgs);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            ViewModelBase?.Dispose();
        }
    }
}
