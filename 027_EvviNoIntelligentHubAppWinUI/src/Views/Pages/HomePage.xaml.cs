/*
 * Shows a home page in a WebView2 and passes its navigation events to the view model. The `reload`
 * flag decides whether a load actually sets the page source. It starts true, is set again after a
 * real navigation failure, and is cleared after a successful navigation or once a navigation
 * starts. A load happens when the core WebView2 is ready, when the view model's URL changes, or
 * when the error control's refresh is clicked. Once `FirstLaunchCompleted` is set, navigations the
 * view model picks are cancelled and opened with the system launcher instead.
 */
using CommunityToolkit.WinUI.Collections;
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.Extensions.Logging;
using Microsoft.UI;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;
using System;
using System.Collections.Concurrent;
using EvviNo.IntelligentHub.App.Logic.ViewModels;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Pages;
public sealed partial class HomePage : Page
{
    /// <summary>
    /// True means the next `OnHomePageLoaded(reload)` call should set the WebView source. False
    /// makes that call do nothing.
    /// </summary>
    private bool reload;
    public HomePage()
    {
        this.InitializeComponent();
        this.ViewModel = ViewModelResolver.AutowireViewModel<HomePageViewModel>(this);
        // A URL change always forces a reload, whatever the state of `reload`.
        ViewModel.onHomePageUrlChanged += (_, _) => OnHomePageLoaded(true);
        Unloaded += HomePage_Unloaded;
        reload = true;
    }

    private void HomePage_Unloaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        ViewModel.Logger.LogInformation("Unloading HomePage.");
        // The view model is disposed on every Unloaded event.
        ViewModel.Dispose();
    }

    private void CoreWebView2_NewWindowRequested(CoreWebView2 sender, CoreWebView2NewWindowRequestedEventArgs args)
    {
        ViewModel.Logger.LogInformation("New Window is requested by webview {uri}.", sender?.Source ?? "missing URI");
        if (args != null)
        {
            // Marking the request handled without supplying a new window means no popup opens. The
            // request is only logged.
            args.Handled = true;
        }
    }

    public HomePageViewModel ViewModel { get; set; }

    private async void GbHomeWebView_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
    {
        try
        {
            // If initialization throws, the error is logged but `OnHomePageLoaded` still runs
            // below.
            await GbHomeWebView.EnsureCoreWebView2Async();
            ViewModel.Logger.LogInformation($"Loaded HomePage.");

        }
        catch (Exception ex)
        {
            ViewModel.Logger.LogError(ex, "Exception while corewebview2 initialization.");
        }

        OnHomePageLoaded(reload);

    }

    private void GbHomeWebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        if (args.IsSuccess)
        {
            reload = false;
            ViewModel.OnHomePageNavigationCompleted(sender?.Source?.AbsoluteUri);
            return;
        }

        var err = args?.WebErrorStatus;
        // `ConnectionAborted` and `OperationCanceled` only get logged and leave `reload`
        // unchanged. Any other error sets `reload`, so the next Loaded event retries.
        if (err.HasValue && 
            (err.Value != CoreWebView2WebErrorStatus.ConnectionAborted
            && err.Value != CoreWebView2WebErrorStatus.OperationCanceled))
        {
            reload = true;
            ViewModel.OnHomePageNavigationFailed(sender?.Source?.AbsoluteUri, args.WebErrorStatus.ToString());
            return;
        }
        ViewModel.Logger.LogInformation("Web View Navigation(ignored) for {url} with {WebErrorStatus}", sender?.Source?.ToString(), err);
    }

    private async void GbHomeWebView_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        try
        {
            ViewModel.Logger.LogInformation("Navigation Starting for {uri}", sender?.Source?.AbsoluteUri ?? "Missing URI");
            // A null or relative URI becomes a null `targetUri`, which is still passed to
            // `ShouldNavigateOutOfWebView`.
            Uri targetUri = Uri.TryCreate(args?.Uri, UriKind.Absolute, out var parsedUri) ? parsedUri : null;
            if (ViewModel.FirstLaunchCompleted && ViewModel.ShouldNavigateOutOfWebView(targetUri))
            {
                // `Cancel` must be set before the await, because the handler hands control back to
                // WebView2 at that point.
                args.Cancel = true;
                await Windows.System.Launcher.LaunchUriAsync(targetUri);
            }
            // This runs even when the navigation was cancelled and launched externally.
            reload = false;
        }
        catch (Exception ex)
        {
            ViewModel.Logger.LogError(ex, nameof(GbHomeWebView_NavigationStarting));
        }
    }

    private void ErrorPageUserControl_RefreshPageClick(object sender, EventArgs e)
    {
        OnHomePageLoaded(reloadPage: true);
    }

    private void OnHomePageLoaded(bool reloadPage = true)
    {
        if (!reloadPage)
        {
            return;
        }
        // This flag is reset before navigating, so the navigations of a fresh load are never sent
        // to the launcher.
        ViewModel.FirstLaunchCompleted = false;
        string url = ViewModel.GetHomePageUrl();

        try
        {
            // An empty or null URL does nothing and reports no failure.
            if (!string.IsNullOrEmpty(url))
            {
                // A malformed or relative URL throws here and is reported as an Unknown navigation
                // failure.
                Uri result = new Uri(url);
                GbHomeWebView.Source = result;
            }
        }
        catch (Exception ex)
        {
            ViewModel.Logger.LogError(ex, nameof(OnHomePageLoaded));
            ViewModel.OnHomePageNavigationFailed(url, Windows.Web.WebErrorStatus.Unknown.ToString());
        }
    }

    private void GbHomeWebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
    {
        if (GbHomeWebView?.CoreWebView2 != null)
        {
            GbHomeWebView.CoreWebView2.Settings.IsScriptEnabled = true;
            // This handler is attached on each core initialization event.
            GbHomeWebView.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            sender.CoreWebView2.ApplyGobalSettiings();
        }

    }
    private void GbHomeWebView_CoreProcessFailed(WebView2 sender, CoreWebView2ProcessFailedEventArgs args)
    {
        // Process failures are only logged at debug level, and nothing reloads the view.
        ViewModel.Logger.LogDebug("Core processfailed {failedKind}, {reason}, {description}", args.ProcessFailedKind, args.Reason, args.ProcessDescription);
    }
}
