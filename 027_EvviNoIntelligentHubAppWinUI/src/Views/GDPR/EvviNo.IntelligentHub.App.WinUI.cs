/*
 * Two WinUI pages each get their view model from the resolver as they are built. UrlPage shows a
 * progress ring, loads the view model's Url into a WebView2, and hides the ring when navigation
 * completes (success or failure) or when building the Uri throws. Once the WebView2's core is
 * initialized, shared settings are applied to it, and the page drops its WebView2 reference when
 * unloaded.
 */
using Microsoft.Extensions.Logging;

namespace EvviNo.IntelligentHub.App.WinUI.Views.GDPR {
    public sealed partial class PrivacyDetailsPage : Microsoft.UI.Xaml.Controls.Page, Microsoft.UI.Xaml.Markup.IComponentConnector {
        public PrivacyDetailsPage() {
            this.InitializeComponent();
            this.ViewModel = EvviNo.IntelligentHub.App.WinUI.Resolver.ViewModelResolver.AutowireViewModel<EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR.PrivacyDetailsPageViewModel>(this);
        }
        private EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR.PrivacyDetailsPageViewModel ViewModel { get; set; }
    }
    public sealed partial class UrlPage : Microsoft.UI.Xaml.Controls.Page, Microsoft.UI.Xaml.Markup.IComponentConnector {
        private EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR.UrlPageViewModel viewModel;
        public UrlPage() {
            this.InitializeComponent();
            viewModel = EvviNo.IntelligentHub.App.WinUI.Resolver.ViewModelResolver.AutowireViewModel<EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR.UrlPageViewModel>(this);
            // Unloaded is subscribed here so the WebView2 reference is released when the page
            // leaves the visual tree.
            this.Unloaded += UrlPage_Unloaded;
        }
        private void UrlPage_Unloaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e) {
            UrlWebView = null;
        }
        protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e) {
            base.OnNavigatedTo(e);
            // Without a view model there is no Url or Logger, so the ring stays hidden and nothing
            // loads.
            if (viewModel == null)
            return;
            // The ring goes up before loading starts and comes down only in the catch below or in
            // WebView_NavigationCompleted.
            viewModel.IsProgressRingVisible = true;
            viewModel.HandleNavigatedTo(e);
            try {
                // A null or malformed Url makes the Uri constructor throw; the catch
                // hides the ring, logs it and the page stays unloaded.
                UrlWebView.Source = new System.Uri(viewModel.Url);
            } catch (System.Exception ex) {
                viewModel.IsProgressRingVisible = false;
                viewModel.Logger.LogError(ex, "{Url}", viewModel.Url);
            }
        }
        /// <summary>
        /// Both branches hide the ring, and a null args takes the failure branch; only the success
        /// log records IsSuccess.
        /// </summary>
        private void WebView_NavigationCompleted(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.Web.WebView2.Core.CoreWebView2NavigationCompletedEventArgs args) {
            if (args?.IsSuccess == true) {
                viewModel.IsProgressRingVisible = false;
                viewModel.Logger.LogDebug("{AbsoluteUri} {WebErrorStatus} {IsSuccess}", sender?.Source?.AbsoluteUri, args?.WebErrorStatus, args?.IsSuccess);
            }
            else {
                viewModel.IsProgressRingVisible = false;
                viewModel.Logger.LogDebug("{AbsoluteUri} {WebErrorStatus}", sender?.Source?.AbsoluteUri, args?.WebErrorStatus);
            }
        }
        private void WebView_CoreWebView2Initialized(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.UI.Xaml.Controls.CoreWebView2InitializedEventArgs args) {
            // CoreWebView2 is null until this event fires, so the settings can only be applied
            // here.
            EvviNo.IntelligentHub.App.WinUI.Extensions.Webview2Extensions.ApplyGobalSettiings(sender.CoreWebView2);
        }
    }
}
