namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    using Microsoft.Extensions.Logging;
    using Microsoft.UI.Xaml;
    using Microsoft.UI.Xaml.Controls;
    using Microsoft.Web.WebView2.Core;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using EvviNo.IntelligentHub.App.WinUI.ViewModels.Vidm;
    using Windows.Web;
    using Windows.Web.Http;
    using EvviNo.IntelligentHub.App.WinUI.Resolver;
    using EvviNo.IntelligentHub.App.WinUI.Utils;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
    using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
    using EvviNo.IntelligentHub.App.WinUI.Extensions;
    using Microsoft.UI.Xaml.Navigation;
    using EvviNo.Hub.Sdk.Navigation;
    using EvviNo.IntelligentHub.App.Logic.Extensions;

    /// <summary>
    /// Vidm Login page
    /// </summary>
    public sealed partial class VidmLoginPage : Page
    {
        private VidmLoginPageViewModel viewModel;

        private string userAgent;

        /// <summary>
        /// Initializes a new instance of the <see cref="VidmLoginPage"/> class.
        /// </summary>
        public VidmLoginPage()
        {
            this.InitializeComponent();
            Unloaded += VidmLoginPage_Unloaded;
        }

        /// <summary>
        /// Releases the WebView2 control when the page unloads.
        /// </summary>
        /// <param name="sender">sender object.</param>
        /// <param name="e">Routed Event Arguments.</param>
        private void VidmLoginPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // WinUI/WebView2 Bug Workaround, release the webview when the page unloads
            vidmLoginWebView = null;
        }

        /// <summary>
        /// Fired when the Page is navigated to.
        /// Resolves the view model and hands the navigation over to it.
        /// </summary>
        /// <param name="e">Navigation event arguments.</param>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // A navigation parameter can name which view model to resolve. Otherwise the class
            // name is used.
            this.viewModel = e?.Parameter is NavigationParameters
                ? ViewModelResolver.AutowireViewModel<VidmLoginPageViewModel>(this, (e.Parameter as NavigationParameters).GetValue<string>("VIEWMODEL_NAME")) as VidmLoginPageViewModel
                : ViewModelResolver.AutowireViewModel<VidmLoginPageViewModel>(this, nameof(VidmLoginPageViewModel)) as VidmLoginPageViewModel;

            this.viewModel.SetCancelButtonVisibility(false);

            this.viewModel.LoadingMessageVisible = false;
            this.viewModel.OgSelectionVisible = false;

            // The view model can request a fresh login load through this event, for example after
            // an error.
            this.viewModel.ReloadLoginPage += ViewModel_ReloadLoginPage;

            // The arguments are forwarded as a new task with the original parameter, so the view
            // model sees the same data the page got.
            var navigatedEvent = new NavigatedToEventArgs(e?.Content, e?.SourcePageType, NavigationType.NewTask, true, e?.Parameter);

            this.viewModel.HandleNavigatedTo(navigatedEvent);

            base.OnNavigatedTo(e);
        }

        /// <summary>
        /// CoreWebView2_WebResourceRequested fired in webview.
        /// Adds the custom user agent to the request.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="args">args.</param>
        private void CoreWebView2_WebResourceRequested(Microsoft.Web.WebView2.Core.CoreWebView2 sender, CoreWebView2WebResourceRequestedEventArgs args)
        {
            // Preserve the prior headers.
            string currentUserAgent = args.Request.Headers.GetHeader("User-Agent");
            // Runs for every request matching a resource filter. The header becomes the app's
            // custom agent, then the request's current agent, then the agent captured at
            // initialization. Because of this order, the custom token always comes first.
            args.Request.Headers.SetHeader("User-Agent", $"{Utilities.GetCustomUserAgent()} {currentUserAgent} {this.userAgent}");
        }

        /// <summary>
        /// Refresh button will call this to refresh the page.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e.</param>
        public async void ErrorPageUserControl_RefreshPageClick(object sender, EventArgs e)
        {
            await LoadLoginPageAsync();
        }

        /// <summary>
        /// WebView_Loaded - when this control is loaded we make sure the WebView2 core is ready,
        /// then create our url request to Identity Manager and do navigation to load the page.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        public async void WebView_Loaded(object sender, RoutedEventArgs e)
        {
            // The core is made ready before the spinner shows. LoadLoginPageAsync awaits it again,
            // which is harmless once the core exists.
            await this.vidmLoginWebView.EnsureCoreWebView2Async();

            this.viewModel.IsProgressRingVisible = true;

            await this.LoadLoginPageAsync();
        }

        /// <summary>
        /// Web view navigation completed.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">CoreWebView2Navigation Arguments.</param>
        public void WebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            if (args.IsSuccess)
            {
                this.viewModel.IsProgressRingVisible = false;

                this.viewModel?.Logger?.LogInformation("NavigationCompleted - to {@url}", sender?.Source?.ToString());

                // Cancel is offered only once the login or landing page has actually loaded.
                if ((sender?.Source?.AbsolutePath.Contains("/SAAS/auth/login") == true) || (sender?.Source?.AbsolutePath.Contains("REST/landing") == true))
                {
                    this.viewModel.IsProgressRingVisible = false;
                    this.viewModel.SetCancelButtonVisibility(true);
                }
            }
            else
            {
                CoreWebView2WebErrorStatus? status = args.WebErrorStatus;

                // Canceled, aborted and unknown statuses are only logged, never shown. These occur
                // when a navigation is cancelled, for example through args.Cancel in
                // NavigationStarting, or is replaced by another. Showing the error view for them
                // would hide a page that is still loading.
                if (status.HasValue && status != CoreWebView2WebErrorStatus.OperationCanceled && status != CoreWebView2WebErrorStatus.ConnectionAborted && status != CoreWebView2WebErrorStatus.Unknown)
                {
                    this.viewModel.Logger.LogCritical("In WebView_NavigationFailed - failed to navigate to {@url} and WebErrorStatus is {@errorStatus}", sender?.Source?.ToString() ?? "Missing URL", status);
                    this.viewModel.IsProgressRingVisible = false;
                    // The status name becomes the error key shown with retry.
                    this.viewModel.ShowErrorMessage(args.WebErrorStatus.ToString());
                }
                else
                {
                    this.viewModel.Logger.LogInformation("Web View Navigation(ignored) for {url} with {WebErrorStatus}", sender?.Source?.ToString(), status);
                }
            }
        }

        /// <summary>
        /// WebView Navigation Starting.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">Web Navigation Args.</param>
        public async void WebView_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            Uri.TryCreate(args.Uri, UriKind.Absolute, out Uri uri);
            // Non-web schemes are checked first. When the app takes one, nothing else in this
            // handler runs, so it is neither logged as a page load nor checked as a custom URL.
            if (await this.TryHandleUnSupportedUriAsync(args))
            {
                return;
            }

            this.viewModel.Logger.LogInformation("In WebView_NavigationStarting - navigating to {@url}", args.Uri);

            // ToUpper makes the path match case-insensitive. A null URI, which TryCreate leaves
            // when the string is not absolute, matches none of these.
            if (uri?.AbsolutePath.ToUpper() == "/SAAS/API/1.0/GET/USER/DEVICES/REGISTER" ||
                uri?.AbsolutePath.ToUpper() == "/SAAS/AUTH/LOGIN" ||
                uri?.AbsolutePath.ToUpper() == "/CAS/T/EXAMPLETENANT/API/1.0/REST/LANDING")
            {
                this.viewModel.IsProgressRingVisible = true;
            }

            // Custom URLs handled by the view model are cancelled in the browser, and the spinner
            // is hidden because no page will load.
            if (this.viewModel.HandleCustomUrl(args.Uri))
            {
                args.Cancel = true;
                this.viewModel.IsProgressRingVisible = false;
            }
            else
            {
                // Only navigations that are not cancelled are checked for the configuration
                // redirect.
                this.HandleVidmConfigError(uri);
            }
        }

        /// <summary>
        /// Mark this a task for other places to wait for it if they need to make sure it is complete before moving on.
        /// </summary>
        /// <returns>Task of type void.</returns>
        private async Task LoadLoginPageAsync()
        {
            try
            {
                // The work runs through the UI dispatcher because WebView2 must be used on its
                // owning thread. The outer catch covers failures raised by the dispatch itself.
                await this.viewModel.UiDispatcher.SafeFuncAsync<Task>(async () =>
                {
                    try
                    {
                        Uri uri = await this.viewModel.CreateAuthenticationUriAsync();
                        this.viewModel.LoadingMessageVisible = false;

                        await this.vidmLoginWebView.EnsureCoreWebView2Async();

                        // The handler rewrites the User-Agent of requests made after this
                        // navigation. The navigation itself gets its header from the request built
                        // below.
                        this.vidmLoginWebView.CoreWebView2.WebResourceRequested -= this.CoreWebView2_WebResourceRequested;
                        this.vidmLoginWebView.CoreWebView2.WebResourceRequested += this.CoreWebView2_WebResourceRequested;

                        this.vidmLoginWebView.CoreWebView2.Settings.IsScriptEnabled = true;

                        // All cookies are cleared before navigating, so each load starts a fresh
                        // sign-in and does not reuse a session from an earlier attempt.
                        this.vidmLoginWebView.CoreWebView2.CookieManager.DeleteAllCookies();

                        // The named session cookies are also removed for the authentication host,
                        // scoped to the root path.
                        this.vidmLoginWebView.CoreWebView2.CookieManager.DeleteCookiesWithDomainAndPath("HZN", uri.Host, "/");

                        this.vidmLoginWebView.CoreWebView2.CookieManager.DeleteCookiesWithDomainAndPath("USER_CATALOG_CONTEXT", uri.Host, "/");

                        // This URI is the one loaded. The earlier one only supplies the host for
                        // the cookie deletes.
                        Uri authUri = await this.viewModel.CreateAuthenticationUriAsync();

                        // Building the request by hand lets the first navigation carry the custom
                        // User-Agent. Without it, the initial page load would go out with the
                        // default agent.
                        CoreWebView2WebResourceRequest request = this.vidmLoginWebView.CoreWebView2.Environment.CreateWebResourceRequest(
                            authUri.AbsoluteUri,
                            HttpMethod.Get.ToString(),
                            null,
                            "User-Agent: " + Utilities.GetCustomUserAgent() + " " + this.userAgent);

                        this.vidmLoginWebView.CoreWebView2.NavigateWithWebResourceRequest(request);

                        this.viewModel.HideError();
                    }
                    catch (Exception ex)
                    {
                        this.viewModel.Logger.LogError(ex, nameof(LoadLoginPageAsync));
                        this.viewModel.ShowErrorMessage(WebErrorStatus.Unknown.ToString());
                    }
                });
            }
            catch (Exception e)
            {
                this.viewModel.Logger.LogError(e, nameof(LoadLoginPageAsync));
                this.viewModel.ShowErrorMessage(WebErrorStatus.Unknown.ToString());
            }
        }

        /// <summary>
        /// Executes in DOMContentLoaded event.
        /// </summary>
        /// <param name="sender">sender of the event.</param>
        /// <param name="args">arguments of the event.</param>
        private async void WebView_DOMContentLoaded(CoreWebView2 sender, CoreWebView2DOMContentLoadedEventArgs args)
        {
            try
            {
                // Scrolling is kept while the scrollbar is hidden. Script failures are only
                // logged, since the page still works without it.
                _ = await this.vidmLoginWebView.ExecuteScriptAsync("document.querySelector('body').style.overflow='scroll';var style=document.createElement('style');style.type='text/css';style.innerHTML='::-webkit-scrollbar{display:none;};';document.getElementsByTagName('body')[0].appendChild(style)");
            }
            catch (Exception ex)
            {
                this.viewModel.Logger.LogWarning(ex, "Error executing WebView DOMContent Loaded script");
            }
        }

        /// <summary>
        /// ViewModel_ReloadLoginPage handledBy ReLoad login page Event.
        /// </summary>
        /// <param name="sender">Sender obj.</param>
        /// <param name="e">Event arguments.</param>
        private async void ViewModel_ReloadLoginPage(object sender, EventArgs e)
        {
            // Nothing follows the await, so resuming off the UI thread has no effect here.
            await this.LoadLoginPageAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// HandleVidmConfigError.
        /// </summary>
        /// <param name="uri">uri variable.</param>
        private void HandleVidmConfigError(Uri uri)
        {
            switch (uri?.AbsolutePath.ToUpper())
            {
                // Landing on the catalog portal instead of the login page is treated as a server
                // policy problem and shown as a specific error.
                case string redirectToCatalog when redirectToCatalog == "/CATALOG-PORTAL/UI":
                    this.viewModel.Logger.LogCritical("Redirection to catalog detected - probable issue in VIDM policy setting");
                    this.viewModel.ShowErrorMessage(AuthenticationRegistrationErrorCodes.VidmServerLoginRedirectToCatalog.ToString());
                    break;
            }
        }

        /// <summary>
        /// Try handle unsupported URI. For example, general X-callback URI.
        /// </summary>
        /// <param name="args">CoreWebView2 NavigateWithWebResourceRequest Starting Arguments.</param>
        /// <returns>flag to tell if the NavigateWithWebResourceRequest is handled by this method.</returns>
        private async Task<bool> TryHandleUnSupportedUriAsync(CoreWebView2NavigationStartingEventArgs args)
        {
            Uri.TryCreate(args.Uri, UriKind.Absolute, out Uri uri);
            // Unparseable URIs and http/https are left to the browser. Only other schemes, such as
            // callback links, go to the view model.
            if (uri == null || uri.Scheme.EqualsInvariantCultureIgnoreCase("http") || uri.Scheme.EqualsInvariantCultureIgnoreCase("https"))
            {
                return false;
            }

            this.viewModel.Logger.LogDebug("In WebView_NavigationStarting, handling unsupported URI, {uri}", uri);
            var handled = this.viewModel.HandleUnsupportedUriAsync(uri);

            // NavigationStarting offers no deferral, so Cancel counts only when set before the
            // first await. The view model claims a URI before its own first await, so a call still
            // running has claimed it. Unclaimed schemes are left for WebView2 to handle.
            args.Cancel = handled.IsCompletedSuccessfully ? handled.Result : !handled.IsCompleted;
            return await handled;
        }

        /// <summary>
        /// WebView_CoreWebView2Initialized.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="args">WebView initialization arguments.</param>
        private void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            try
            {
                if (this.vidmLoginWebView.CoreWebView2 != null)
                {
                    // The default agent is captured once, here, and reused as the suffix in every
                    // rewritten header.
                    this.userAgent = this.vidmLoginWebView.CoreWebView2.Settings.UserAgent;
                    this.vidmLoginWebView.CoreWebView2.FrameNavigationStarting += this.WebView_FrameNavigationStarting;
                    this.vidmLoginWebView.CoreWebView2.ClientCertificateRequested += this.WebView_ClientCertificateRequested;
                    this.vidmLoginWebView.CoreWebView2.DOMContentLoaded += this.WebView_DOMContentLoaded;

                    this.viewModel.Logger.LogInformation("UserAgent: {userAgent}", this.userAgent);
                    // Further subscriptions happen here because CoreWebView2 exists only after
                    // initialization.
                    sender.CoreWebView2.ApplyGobalSettiings();
                }
            }
            catch (Exception ex)
            {
                this.viewModel.Logger.LogError(ex, nameof(WebView_CoreWebView2Initialized));
            }
        }

        /// <summary>
        /// WebView_ClientCertificateRequested configures client certificates that can be used for the navigation.
        /// https://learn.microsoft.com/en-us/microsoft-edge/webview2/concepts/client-certificates
        /// </summary>
        /// <param name="sender">webview2 sender.</param>
        /// <param name="e">Client Certificate request.</param>
        private void WebView_ClientCertificateRequested(object sender, CoreWebView2ClientCertificateRequestedEventArgs e)
        {
            try
            {
                // When prompting is enabled, the method returns without setting Handled, so
                // WebView2 shows its own certificate picker.
                if (this.viewModel.EnableCertificatePrompt())
                {
                    this.viewModel.Logger.LogInformation("Certificate will be prompted");
                    return;
                }

                var certs = e.MutuallyTrustedCertificates;
                foreach (var cert in certs)
                {
                    this.viewModel.Logger.LogDebug("vidmLoginWebView ClientCertificateRequested Certificate Subject: {Subject}, Issuer: {Issuer}, DisplayName: {DisplayName}", cert.Subject, cert.Issuer, cert.DisplayName);
                }

                if (certs.Any())
                {
                    // The last mutually trusted certificate is picked. If the list is empty, no
                    // certificate is selected but the request is still marked handled, so the
                    // server gets no certificate and no dialog appears.
                    e.SelectedCertificate = certs[certs.Count - 1];
                }

                // Handled suppresses the WebView2 certificate dialog.
                e.Handled = true;

                this.viewModel.Logger.LogInformation("vidmLoginWebView ClientCertificateRequested handled: certificate selected: {IsCertificateSelected}, Subject: {Subject}, DisplayName: {DisplayName}", e.SelectedCertificate != null, e.SelectedCertificate?.Subject, e.SelectedCertificate?.DisplayName);
            }
            catch (Exception ex)
            {
                this.viewModel.Logger.LogError(ex, nameof(WebView_ClientCertificateRequested));
            }
        }

        /// <summary>
        /// WebView FrameNavigationStarting vidmlogin.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="args">args.</param>
        private async void WebView_FrameNavigationStarting(CoreWebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            try
            {
                this.viewModel.Logger.LogInformation("Frame Navigation is requested by webview {uri}.", args?.Uri ?? "missing URI");
                // Frames only get the unsupported-scheme check. The result is ignored because a
                // handled URI has already been cancelled inside the call.
                await this.TryHandleUnSupportedUriAsync(args);
            }
            catch (Exception ex)
            {
                this.viewModel.Logger.LogError(ex, nameof(WebView_FrameNavigationStarting));
            }
        }
    }
}
