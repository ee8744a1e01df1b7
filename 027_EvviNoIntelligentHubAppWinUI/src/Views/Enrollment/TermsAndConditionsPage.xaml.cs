/*
 * Page code-behind that shows the terms text in a WebView2. When the view model raises PageLoaded,
 * the page makes sure the web view core exists and then renders the terms as an HTML string. When
 * the core is created, shared settings are applied to it through an extension method. On unload,
 * the page clears its web view reference and disposes the view model.
 */
using Microsoft.Extensions.Logging;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    public sealed partial class TermsAndConditionsPage : Page
    {
        private TermsAndConditionsPageViewModel viewModel;
        public TermsAndConditionsPage()
        {
            this.InitializeComponent();
            viewModel = ViewModelResolver.AutowireViewModel<TermsAndConditionsPageViewModel>(this);
            viewModel.PageLoaded += ViewModel_PageLoaded;
            // Unloaded is the only cleanup point, and it releases the view model that the resolver
            // created.
            this.Unloaded += TermsAndConditionsPage_Unloaded;
        }


        private void TermsAndConditionsPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // The page drops its reference to the web view before the view model is disposed.
            touView = null;
            viewModel.Dispose();
        }

        /// <summary>
        /// Async void event handler: any exception here would escape to the dispatcher, so all are
        /// caught and logged, and the terms view stays blank.
        /// </summary>
        private async void ViewModel_PageLoaded(object sender, EventArgs e)
        {
            try
            {
                // The core must exist before NavigateToString can be called, and creating it
                // raises CoreWebView2Initialized.
                await touView.EnsureCoreWebView2Async();
                // TermsAndConditions is passed as the HTML content of the document, not as a URL.
                touView.NavigateToString(viewModel.TermsAndConditions);
            }
            catch (Exception ex)
            {
                viewModel.Logger.LogError(ex, nameof(ViewModel_PageLoaded));
            }
        }

        private void WebView_CoreWebView2Initialized(Microsoft.UI.Xaml.Controls.WebView2 sender, Microsoft.UI.Xaml.Controls.CoreWebView2InitializedEventArgs args)
        {
            // This runs once the core has been created, so the shared settings are applied to the
            // same core that renders the terms.
            sender.CoreWebView2.ApplyGobalSettiings();
        }
    }
}
