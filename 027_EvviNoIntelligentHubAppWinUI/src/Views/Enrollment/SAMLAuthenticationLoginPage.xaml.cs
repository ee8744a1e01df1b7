/*
 * Hosts a SAML sign-in flow inside a WebView2 and reports its outcome to the view model. Loading
 * the web view points it at the view model's redirect URL. NavigationStarting watches for the
 * completion URL, which it cancels while reporting success. NavigationCompleted shows the cancel
 * button on login or landing paths and reports an error for real failures. The progress ring is
 * shown whenever a navigation starts and hidden when it completes. Once the core web view exists,
 * each loaded document gets a script that hides scrollbars.
 */
using System;

using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Web.WebView2.Core;

using EvviNo.IntelligentHub.App.Logic.ViewModels;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment;

public sealed partial class SAMLAuthenticationLoginPage : Page
{
    private SamlAuthenticationLoginPageViewModel viewModel;

    public SAMLAuthenticationLoginPage()
    {
        InitializeComponent();
        viewModel = ViewModelResolver.AutowireViewModel<SamlAuthenticationLoginPageViewModel>(this);

        // The cancel button stays hidden until a navigation completes on a login or landing path.
        viewModel.IsCancelButtonVisible = false;
        Unloaded += SAMLAuthenticationLoginPage_Unloaded;
    }

    private void SAMLAuthenticationLoginPage_Unloaded(object sender, RoutedEventArgs e)
    {
        samlAuthenticationLoginWebView = null;
    }

    public void WebView_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // The TryCreate result is ignored. A null or unparsable redirect URL leaves result
            // null, and whatever the Source assignment then does is caught and logged below.
            Uri.TryCreate(viewModel?.SamlRedirectUrl, UriKind.RelativeOrAbsolute, out Uri result);

            samlAuthenticationLoginWebView.Source = result;

            // The ring stays up until the finally block in NavigationCompleted clears it.
            viewModel.IsProgressRingVisible = true;
        }
        catch (Exception ex)
        {
            viewModel?.Logger.LogError(ex, "WebView_Loaded.");
        }
    }

    public void WebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
    {
        try
        {
            if (args?.IsSuccess == true)
            {
                viewModel?.Logger.LogInformation("In WebView_NavigationCompleted - navigate to {uri}", sender?.Source?.AbsoluteUri);
                // These are substring checks on the path. For example, "/tenant/REST/landing/home"
                // matches the second check.
                if (sender?.Source?.AbsolutePath.Contains("/SAAS/auth/login") == true
                    || sender?.Source?.AbsolutePath.Contains("REST/landing") == true)
                {
                    viewModel.IsCancelButtonVisible = true;
                }
            }
            else
            {
                // Cancelled and aborted navigations are only logged, so the completion URL that
                // NavigationStarting cancels does not trigger an error response.
                if (args != null
                    && args.WebErrorStatus != CoreWebView2WebErrorStatus.OperationCanceled
                    && args.WebErrorStatus != CoreWebView2WebErrorStatus.ConnectionAborted)
                {
                    viewModel?.Logger.LogCritical("In WebView_NavigationCompleted - failed to navigate to {uri} and WebErrorStatus is {status}", sender?.Source?.AbsoluteUri ?? "Missing URL", args?.WebErrorStatus);
                    viewModel.SendSAMLErrorResponse();
                }
                else
                {
                    viewModel?.Logger.LogInformation("In WebView_NavigationCompleted - Web View Navigation(ignored) for {url} with {WebErrorStatus}", sender?.Source?.ToString(), args?.WebErrorStatus);
                }
            }
        }
        catch (Exception ex)
        {
            viewModel?.Logger.LogError(ex, "WebView_NavigationCompleted");
        }
        finally
        {
            // Runs on every outcome, including a caught exception, so the ring is never left
            // spinning after a navigation ends.
            viewModel.IsProgressRingVisible = false;
        }
    }

    public void WebView_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
    {
        // This is an exact string match, so a URI that differs even by a trailing slash is treated
        // as an ordinary navigation. After a cancel click, reaching the completion URL reports
        // nothing.
        if (args?.Uri == viewModel.SamlCompletedUrl && !viewModel.isCancelClicked)
        {
            viewModel.SendSAMLAuthenticationResponse();
            viewModel.IsCancelButtonVisible = false;

            // Cancelling stops the web view from actually loading the completion URL once success
            // has been reported.
            if (args != null) { args.Cancel = true; }

            viewModel?.Logger.LogInformation("In WebView_NavigationStarted - Web View Navigation (canceled) for {url} as we received navigation completed.", sender?.Source?.ToString());
        }
        else
        {
            // Every other navigation shows the ring, which NavigationCompleted later hides.
            viewModel.IsProgressRingVisible = true;
        }
    }

    /// <summary>
    /// No caller awaits an async void handler, so the try/catch here is the only place script
    /// failures are handled.
    /// </summary>
    private async void WebView_DOMContentLoaded(CoreWebView2 sender, CoreWebView2DOMContentLoadedEventArgs args)
    {
        try
        {
            // The script makes the body scrollable and injects a style that hides WebKit
            // scrollbars, so content scrolls without a visible bar.
            await samlAuthenticationLoginWebView.ExecuteScriptAsync("document.querySelector('body').style.overflow='scroll';var style=document.createElement('style');style.type='text/css';style.innerHTML='::-webkit-scrollbar{display:none;};';document.getElementsByTagName('body')[0].appendChild(style)");
        }
        catch (Exception ex)
        {
            viewModel.Logger.LogWarning(ex, "Error executing WebView DOMContent Loaded script");
        }

        return;
    }

    private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
    {
        // The DOMContentLoaded hook and the settings call are applied only when the core web view
        // was actually created.
        if (samlAuthenticationLoginWebView.CoreWebView2 != null)
        {
            samlAuthenticationLoginWebView.CoreWebView2.DOMContentLoaded += WebView_DOMContentLoaded;

            sender.CoreWebView2.ApplyGobalSettiings();
        }
    }
}
