/*
 * Code-behind for a page that shows a generated report in a WebView2. On navigation it asks the
 * view model to build the report, then points the web view at the location the view model exposes.
 * The web view's navigation result is passed back to the view model as success or failure. Global
 * settings are applied to the CoreWebView2 once it has been initialized.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Support
{
    public sealed partial class HubStatusPage : Page
    {
        private HubStatusPageViewModel ViewModel { get; set; }

        public HubStatusPage()
        {
            this.InitializeComponent();
            this.ViewModel = ViewModelResolver.AutowireViewModel<HubStatusPageViewModel>(this);
            this.Unloaded += HubStatusPage_Unloaded;
        }

        private void HubStatusPage_Unloaded(object sender, RoutedEventArgs e)
        {
            this.HubStatusWebView = null;
        }

        protected async override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Stops if no view model was resolved or if Unloaded has already cleared the web view
            // reference.
            if (this.ViewModel is not { } viewModel || this.HubStatusWebView is null)
            {
                return;
            }

            await viewModel.GenerateHubStatusReport().ConfigureAwait(false);

            // Because ConfigureAwait(false) above lets the continuation leave the UI thread,
            // setting Source is routed through the view model's UI dispatcher.
            await viewModel.UiDispatcher.SafeActionAsync(() =>
            {
                try
                {
                    this.HubStatusWebView.Source = new System.Uri(viewModel.HubStatusLocation);
                }
                catch { }
            }).ConfigureAwait(false);
        }

        private void HubStatusWebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            if (args.IsSuccess)
            {
                this.ViewModel.NavigationCompleted();
            }
            else
            {
                this.ViewModel.NavigationFailed();
            }
        }

        private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            sender.CoreWebView2.ApplyGobalSettiings();
        }
    }
}
