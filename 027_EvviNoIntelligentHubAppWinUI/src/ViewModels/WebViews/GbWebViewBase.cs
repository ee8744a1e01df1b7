/*
 * Base view model that hosts a web page in a WebView2 control and keeps the page's sign-in cookies
 * in step with the token service. Initialize attaches the control's events; when the control
 * loads, the core is created and the URL from the subclass's GetLaunchUrl is requested with token
 * and XSRF cookies attached. Each navigation is checked against the redirect handler service,
 * named cookies are refreshed before it, the catalog-context cookie is read back after it, and
 * failures are shown through HasError and ErrorStatus. Messenger subscriptions made in the
 * constructor trigger reloads and post app install statuses to the page, and token problems are
 * reported by sending TokenRefreshFailedEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Windows.UI.Core;
using EvviNo.Hub.Sdk.Exceptions;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.WinUI.Extensions;
using EvviNo.IntelligentHub.App.WinUI.Utils;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using HttpMethod = Windows.Web.Http.HttpMethod;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews
{
    /// <summary>
    /// Subclasses only have to supply GetLaunchUrl and set pageName; navigation, cookies, error
    /// display and messaging all live here, and most handlers are virtual so a page can change one
    /// step.
    /// </summary>
    public abstract class GbWebViewBase : ObservableObject, INavigationAware, IDisposable
    {
        #region Fields
        /// <summary>
        /// Used only as a label in log messages here; stays empty unless a subclass assigns it.
        /// </summary>
        protected string pageName = string.Empty;
        private bool isProgressRingVisible;
        private bool hasError;
        /// <summary>
        /// Counts consecutive failed attempts in NavigateWithCookieAsync for this instance, across
        /// calls; the shown code sets it back to zero only once all retries are used.
        /// </summary>
        private int retryCount;
        private string errorStatus;
        /// <summary>
        /// Captured from the core's default settings in WebView_CoreWebView2Initialized and
        /// appended after the custom agent in each navigation request; it is empty until that event
        /// has run.
        /// </summary>
        protected string userAgent = string.Empty;
        /// <summary>
        /// Set to true by HandleNavigatedTo and to false by HandleNavigatingFrom.
        /// </summary>
        protected bool onCurrentPage;
        /// <summary>
        /// Starts as true from the constructor and is set to true again by ReloadViewAsync;
        /// WebView_Loaded passes it on, and when it is false the internal navigation sends no
        /// request.
        /// </summary>
        protected bool reload;
        /// <summary>
        /// Makes Dispose(bool) run its cleanup only once.
        /// </summary>
        protected bool _disposed;
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="GbWebViewBase"/> class.
        /// </summary>
        /// <param name="logger">The Logger instance.</param>
        /// <param name="uiDispatcher">The UI Dispatcher instance.</param>
        /// <param name="tokenService">The Token Service instance.</param>
        /// <param name="messenger">The Messenger instance.</param>
        /// <param name="appSettings">The appsettings instance.</param>
        /// <param name="gbWebViewBaseHelper">The GB web view base helper instance.</param>
        /// <param name="greenBoxRedirectsHandlerService">The GreenBox redirects handler service instance.</param>
        protected GbWebViewBase(
            ILogger<GbWebViewBase> logger,
            IUIDispatcher uiDispatcher,
            ITokenService tokenService,
            IMessenger messenger,
            IAppSettings appSettings,
            IGbWebViewBaseHelper gbWebViewBaseHelper,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandlerService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            Validator.ValidateObject(tokenService, nameof(tokenService));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(gbWebViewBaseHelper, nameof(gbWebViewBaseHelper));
            Validator.ValidateObject(greenBoxRedirectsHandlerService, nameof(greenBoxRedirectsHandlerService));
            this.TokenService = tokenService;
            this.Logger = logger;
            this.UIDispatcher = uiDispatcher;
            this.Messenger = messenger;
            this.AppSettings = appSettings;
            this.GbWebViewBaseHelper = gbWebViewBaseHelper;
            this.GreenBoxRedirectsHandlerService = greenBoxRedirectsHandlerService;

            // The messenger passes the recipient as obj, and since this instance is the recipient,
            // ReloadViewAsync receives it. The messenger's handler delegate returns void, so each
            // async lambda runs as async void and Send returns before the awaited work finishes.
            this.Messenger.Register<GbWebViewBase, ReloadViewEvent>(this, async (obj, @event) =>
            {
                await ReloadViewAsync(obj, @event);
            });

            // Only a change to internet access makes OnNetworkConnectivityChangedAsync navigate;
            // every other status is ignored there.
            this.Messenger.Register<GbWebViewBase, NetworkStatusChangedEvent>(this, async (_, @event) =>
            {
                await OnNetworkConnectivityChangedAsync(@event);
            });

            // Statuses sent by other parts of the app are forwarded to the page through the same
            // path used for the page's own requests.
            this.Messenger.Register<GbWebViewBase, PublishAppInstallStatusEvent>(this, async (_, @event) =>
            {
                await PublishAppInstallStatusesAsync(@event);
            });

            // Callbacks are registered with the redirect service under string keys; which URI
            // leads to which key is decided inside that service. With force set to true, the
            // internal navigation sends TokenRefreshFailedEvent(false) instead of loading the
            // page, and this handler starts that work without awaiting it.
            this.GreenBoxRedirectsHandlerService.AddCustomHandler("1", (string url) =>
            {
                NavigateWithCookieAsync(true, true);
            });

            this.GreenBoxRedirectsHandlerService.AddCustomHandler("3", async (string url) =>
            {
                await HandleLogoutAsync();
            });

            this.GreenBoxRedirectsHandlerService.AddCustomHandler("2", async (string url) =>
            {
                await HandleRegisteredUserConflictAsync();
            });

            this.GreenBoxRedirectsHandlerService.AddCustomHandler("0", async (string url) =>
            {
                await LogoutAsync();
            });

            this.GreenBoxRedirectsHandlerService.AddCustomHandler("1", (string callback) =>
            {
                NavigateWithCookieAsync(true, true);
            });

            // Makes the first WebView_Loaded send a real request; with false the navigation would
            // only check the token.
            reload = true;
        }

        #endregion Constructor

        #region Properties
        /// <summary>
        /// Assigned by Initialize and set to null by Dispose, so later uses either check for null
        /// or rely on a surrounding catch.
        /// </summary>
        protected WebView2 WebView { get; set; }

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            set
            {
                // The setter does not call SetProperty directly but hands it to the UI dispatcher,
                // so the property can be set from code that resumes off the UI thread.
                UIDispatcher.SafeActionAsync(() => SetProperty(ref isProgressRingVisible, value));
            }
        }

        public bool HasError
        {
            get => hasError;
            set
            {
                // Dispatched the same way as IsProgressRingVisible; WebView_NavigationCompleted
                // sets it to false at the start of every completion.
                UIDispatcher.SafeActionAsync(() => SetProperty(ref hasError, value));
            }
        }

        public string ErrorStatus
        {
            get
            {
                return errorStatus;
            }
            set
            {
                // Uses SafeAction rather than the SafeActionAsync used by the two other bindable
                // properties.
                UIDispatcher.SafeAction(() => SetProperty(ref errorStatus, value));
            }
        }

        protected ILogger<GbWebViewBase> Logger { get; }

        protected IUIDispatcher UIDispatcher { get; }

        protected ITokenService TokenService { get; }

        protected IMessenger Messenger { get; }

        protected IAppSettings AppSettings { get; }

        protected IGbWebViewBaseHelper GbWebViewBaseHelper { get; }

        protected IGreenBoxRedirectsHandlerService GreenBoxRedirectsHandlerService { get; }

        #endregion Properties

        #region Public Methods
        /// <summary>
        /// Must be called before the control raises Loaded, or the first navigation never starts.
        /// Each call adds the five handlers again.
        /// </summary>
        public void Initialize(WebView2 webView)
        {
            WebView = webView;
            WebView.Loaded += WebView_Loaded;
            WebView.NavigationStarting += WebView_NavigationStarting;
            WebView.NavigationCompleted += WebView_NavigationCompleted;
            WebView.CoreProcessFailed += WebView_CoreProcessFailed;
            WebView.CoreWebView2Initialized += WebView_CoreWebView2Initialized;
        }

        /// <summary>
        /// Async void event handler, so any exception from creating the core is caught and logged
        /// here. Awaiting EnsureCoreWebView2Async raises CoreWebView2Initialized, which attaches
        /// the core-level handlers before the launch URL is requested without force.
        /// </summary>
        protected virtual async void WebView_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.IsProgressRingVisible = true;
                await WebView.EnsureCoreWebView2Async();
                this.Logger.LogInformation("Webview loaded invoked for {pageName}.", pageName);
                this.NavigateWithCookieAsync(force: false, reload: this.reload);
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(WebView_Loaded));
            }
        }

        /// <summary>
        /// The page posts a JSON array of app ids, for example ["a","b"]; the array is
        /// deserialized, the matching statuses are looked up, and the result is posted back to the
        /// page as JSON.
        /// </summary>
        protected virtual async void WebMessageReceived(CoreWebView2 coreWebView2, CoreWebView2WebMessageReceivedEventArgs args)
        {
            try
            {
                string[] appIds = JsonConvert.DeserializeObject<string[]>(args.WebMessageAsJson);
                await PublishAppInstallStatusAsync(appIds);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Exception occurred in WebMessageReceived handler of {viewmodel}", GetType().Name);
            }
        }

        /// <summary>
        /// An empty URI is passed through without any checks.
        /// </summary>
        protected virtual async void WebView_NavigationStarting(WebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            try
            {
                if (string.IsNullOrEmpty(args.Uri)) return;

                // Cancel is set before the first await because WebView2 reads the event args once
                // the handler yields; a handled redirect also hides the ring, since no completion
                // event follows a cancelled start.
                if (GreenBoxRedirectsHandlerService.HandleGbRedirects(args.Uri))
                {
                    args.Cancel = true;
                    IsProgressRingVisible = false;
                    return;
                }

                this.IsProgressRingVisible = true;
                // Writes the current catalog context and access token into cookies that already
                // exist for the target URI.
                await SetUccAndAccessTokenAsync(args.Uri);
                this.Logger.LogInformation("{Current Page} - Navigation Starting for {uri}", pageName, args.Uri);
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(WebView_NavigationStarting));
            }
        }

        /// <summary>
        /// Clears any previous error first, so an error screen stays only while the latest
        /// navigation has failed. The finally block hides the ring on every path, including the
        /// early return when Source is null.
        /// </summary>
        protected virtual async void WebView_NavigationCompleted(WebView2 sender, CoreWebView2NavigationCompletedEventArgs args)
        {
            try
            {
                this.HasError = false;
                if (sender != null && args != null)
                {
                    if (args.IsSuccess)
                    {
                        if (sender.Source?.AbsoluteUri is null) return;
                        this.Logger.LogInformation("Navigation Completed for {url}", sender.Source?.AbsoluteUri ?? "Missing URL");
                        // The server may have set a new catalog context during this navigation, so
                        // it is stored back in the token service before the back button is
                        // checked.
                        await SetUccFromUrlAsync(sender.Source.AbsoluteUri);
                        DisableOrEnableBackButtonAsRequired(new Uri(sender.Source?.AbsoluteUri));
                    }
                    else
                    {
                        var errorStatus = args?.WebErrorStatus;
                        // OperationCanceled and ConnectionAborted are only logged, for example
                        // when a redirect handler cancels the navigation; every other status is
                        // shown to the user by its enum name.
                        if (errorStatus != null &&
                            (errorStatus != CoreWebView2WebErrorStatus.OperationCanceled &&
                            errorStatus != CoreWebView2WebErrorStatus.ConnectionAborted))
                        {
                            this.Logger.LogCritical("In WebView_NavigationFailed - failed to navigate to {@url} and WebErrorStatus is {@errorStatus}", sender?.Source?.ToString() ?? "Missing URL", errorStatus);
                            this.IsProgressRingVisible = false;
                            ShowErrorMessage(errorStatus.ToString());
                        }
                        else
                        {
                            this.Logger.LogInformation("Web View Navigation(ignored) for {url} with {WebErrorStatus}", sender?.Source?.ToString(), errorStatus);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(WebView_NavigationCompleted));
            }
            finally
            {
                this.IsProgressRingVisible = false;
            }
        }

        /// <summary>
        /// A crashed browser process is treated like a failed navigation: the ring is hidden and
        /// the failure reason's name becomes the error text. When args is null, ShowErrorMessage
        /// receives null.
        /// </summary>
        protected virtual void WebView_CoreProcessFailed(WebView2 sender, CoreWebView2ProcessFailedEventArgs args)
        {
            this.Logger.LogInformation("Navigation Failed for {uri} {processFailed} {reason}", sender?.Source?.AbsoluteUri ?? "Missing URI", args?.ProcessFailedKind, args?.Reason);
            this.IsProgressRingVisible = false;
            ShowErrorMessage(args?.Reason.ToString());
        }

        /// <summary>
        /// The default user agent is read before ApplyGobalSettiings runs, so userAgent holds the
        /// value from before those settings. When the core is missing, nothing is attached and web
        /// messages, new-window requests and frame navigations go unhandled.
        /// </summary>
        protected virtual void WebView_CoreWebView2Initialized(WebView2 sender, CoreWebView2InitializedEventArgs args)
        {
            if (WebView?.CoreWebView2 != null)
            {
                userAgent = this.WebView.CoreWebView2.Settings.UserAgent;
                this.WebView.CoreWebView2.WebMessageReceived += WebMessageReceived;
                this.WebView.CoreWebView2.NewWindowRequested += WebView_NewWindowRequested;
                this.WebView.CoreWebView2.FrameNavigationStarting += WebView_FrameNavigationStarting;
                this.Logger.LogDebug("UserAgent: {userAgent}", userAgent);
                WebView.CoreWebView2.ApplyGobalSettiings();
            }
        }

        /// <summary>
        /// Setting Handled to true without giving a new window stops WebView2 from opening any
        /// window, so links that target a new window do nothing.
        /// </summary>
        protected virtual void WebView_NewWindowRequested(CoreWebView2 sender, CoreWebView2NewWindowRequestedEventArgs args)
        {
            try
            {
                this.Logger.LogInformation("New Window is requested by webview {uri}.", args?.Uri ?? "missing URI");

                if (args != null)
                {
                    args.Handled = true;
                }
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(WebView_NewWindowRequested));
            }
        }

        /// <summary>
        /// Frames get the same redirect check as the main page, but unlike
        /// WebView_NavigationStarting this handler neither changes the progress ring nor skips
        /// empty URIs.
        /// </summary>
        protected virtual void WebView_FrameNavigationStarting(CoreWebView2 sender, CoreWebView2NavigationStartingEventArgs args)
        {
            try
            {
                this.Logger.LogInformation("Frame Navigation is requested by webview {uri}.", args?.Uri ?? "missing URI");
                if (args != null && GreenBoxRedirectsHandlerService.HandleGbRedirects(args.Uri))
                {
                    args.Cancel = true;
                }
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(WebView_FrameNavigationStarting));
            }
        }

        /// <summary>
        /// The error for a logout on the remote side is awaited first, and only then are the cache
        /// cleared and the token failure reported.
        /// </summary>
        protected virtual async Task HandleLogoutAsync()
        {
            await ShowErrorAsync(AuthenticationRegistrationErrorCodes.UserLoggedOutOnGB);
            await LogoutAsync();
        }

        /// <summary>
        /// Clears the browser cache through the DevTools protocol. ConfigureAwait(false) lets the
        /// rest run off the UI thread. The event is sent outside the try block, so it goes out even
        /// when clearing fails, for example when WebView is null.
        /// </summary>
        private async Task LogoutAsync()
        {
            try
            {
                this.IsProgressRingVisible = true;
                await WebView.CoreWebView2.CallDevToolsProtocolMethodAsync("Network.clearBrowserCache", "{}").AsTask().ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(LogoutAsync));
            }

            Messenger.Send(new TokenRefreshFailedEvent(value: true));
        }

        /// <summary>
        /// By default a user conflict is handled exactly like a remote logout; subclasses can
        /// override it.
        /// </summary>
        protected virtual async Task HandleRegisteredUserConflictAsync()
        {
            await HandleLogoutAsync();
        }

        /// <summary>
        /// Shows the ring only while a reload is pending, since only then will the page be
        /// requested again.
        /// </summary>
        public virtual void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            this.Logger.LogInformation("Navigated To {current Page} INavigationParameters-{params}", pageName, JsonConvert.SerializeObject(e?.Parameter));
            if (reload)
            {
                this.IsProgressRingVisible = true;
            }
            onCurrentPage = true;
        }

        /// <summary>
        /// Kept in a try block because e is used without a null check; any exception there is
        /// logged.
        /// </summary>
        public virtual void HandleNavigatingFrom(NavigatingFromEventArgs e)
        {
            try
            {
                this.Logger.LogInformation("Navigated Away from {current Page} INavigationParameters-{@params}", pageName, e.Parameter);
                this.IsProgressRingVisible = false;
                onCurrentPage = false;
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(HandleNavigatingFrom));
            }
        }

        /// <summary>
        /// Public entry point; it always navigates to the subclass's launch URL.
        /// </summary>
        public async Task NavigateWithCookieAsync(bool force = false, bool reload = true)
            => await NavigateWithCookieAsync(GetLaunchUrl(), force, reload);

        /// <summary>
        /// With no access token, no request is made and TokenRefreshFailedEvent(true) is sent. A
        /// false result from the internal call leads to a retry with a growing delay and a fresh
        /// token. Trace: failures with retryCount 0 to 4 wait 500, 1000, 1500, 2000 and 2500 ms;
        /// the sixth failure finds 5, sends the event and sets the counter back to 0.
        /// </summary>
        protected async Task NavigateWithCookieAsync(string url, bool force, bool reload)
        {
            var result = (await this.TokenService?.GetIdmTokenAsync())?.AccessToken ?? string.Empty;
            if (!string.IsNullOrEmpty(result))
            {
                if (!await NavigateWithCookieInternalAsync(url, force, reload))
                {
                    if (this.retryCount <= 4)
                    {
                        this.retryCount++;

                        Logger.LogCritical("{pageName}->NavigateWithCookies: Attempting retry {retryCount}", pageName, retryCount);
                        await Task.Delay(500 * retryCount);
                        await NavigateWithCookieAsync(url, force, reload);
                    }
                    else
                    {
                        this.Logger.LogCritical("{pageName}->NavigateWithCookies: Attempted all retries.", pageName);
                        Messenger.Send(new TokenRefreshFailedEvent(value: true));
                        retryCount = 0;
                    }
                }
            }
            else
            {
                Messenger.Send(new TokenRefreshFailedEvent(value: true));
            }
        }

        /// <summary>
        /// ErrorStatus is assigned before HasError, so the text is set before the error flag is
        /// raised.
        /// </summary>
        protected void ShowErrorMessage(string errorStatus)
        {
            ErrorStatus = errorStatus;
            HasError = true;
        }

        /// <summary>
        /// The helper maps app ids to statuses; an exception from it or from posting is logged, and
        /// nothing is sent to the page.
        /// </summary>
        protected async Task PublishAppInstallStatusAsync(string[] appIds)
        {
            try
            {
                List<AppInstallStatus> appInstallStatuses = GbWebViewBaseHelper.GetAppStatuses(appIds);
                await ProcessAppStatusesAsync(appInstallStatuses);
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(PublishAppInstallStatusAsync));
            }
        }

        /// <summary>
        /// The event's Value is cast with as, so any payload that is not a
        /// List&lt;AppInstallStatus&gt; is ignored silently.
        /// </summary>
        protected async Task PublishAppInstallStatusesAsync(PublishAppInstallStatusEvent publishAppInstallStatusEvent)
        {
            var appInstallStatuses = publishAppInstallStatusEvent.Value as List<AppInstallStatus>;
            if (appInstallStatuses != null)
            {
                await ProcessAppStatusesAsync(appInstallStatuses);
            }
        }

        protected async Task OnNetworkConnectivityChangedAsync(NetworkStatusChangedEvent networkStatusChangedEvent)
        {
            if (networkStatusChangedEvent.Value == NetworkAccessStatus.InternetAccess)
            {
                // The navigation runs through the UI dispatcher, because the WebView2 calls inside
                // must happen on the UI thread.
                await UIDispatcher.SafeActionAsync(async () =>
                {
                    await NavigateWithCookieAsync(force: false, reload: true);
                });
            }
        }

        /// <summary>
        /// Returns false only when an exception escapes its outer try, which is the only case that
        /// makes the caller retry. An expired token or force returns true after sending
        /// TokenRefreshFailedEvent(false). A false reload returns true without doing anything.
        /// Exceptions inside the dispatched navigation are logged there and still return true.
        /// </summary>
        private async Task<bool> NavigateWithCookieInternalAsync(string url, bool force, bool reload)
        {
            try
            {
                //Check if token is expired
                if (await this.TokenService.IsTokenExpiredAsync() || force)
                {

                    //If token is expired, send an message saying its failed.
                    Messenger.Send(new TokenRefreshFailedEvent(value: false));
                    return true;
                }

                if (reload)
                {
                    await UIDispatcher.SafeActionAsync(async () =>
                    {
                        try
                        {
                            // When the core is not created yet, the navigation is skipped
                            // silently; WebView_Loaded navigates again once the core exists.
                            if (WebView?.CoreWebView2 != null)
                            {
                                var idmToken = (await TokenService.GetIdmTokenAsync())?.AccessToken;

                                // The cookies are saved before the request is built, so the first
                                // request to the URL already carries the token and XSRF cookies.
                                WebViewCookieManager.SaveCookie(WebView, new Uri(url), idmToken, AppSettings.XsrfToken, true);
                                // A single header line is passed: "User-Agent: " followed by the
                                // custom agent, a space and the default agent. The content stream
                                // is null, which suits a GET request.
                                var webResourceRequest = WebView.CoreWebView2.Environment
                                                                .CreateWebResourceRequest(url, HttpMethod.Get.ToString(),
                                                                                          null, $"User-Agent: {Utilities.GetCustomUserAgent()} {userAgent}");

                                // Navigating with a request object rather than setting Source is
                                // what lets the custom User-Agent header go with the request.
                                WebView.CoreWebView2.NavigateWithWebResourceRequest(webResourceRequest);
                                Logger.LogInformation("Navigating to {pageName} page {requestUrl}", pageName, webResourceRequest?.Uri ?? string.Empty);
                            }
                        }
                        catch (Exception e)
                        {
                            this.Logger.LogError(e, nameof(NavigateWithCookieInternalAsync));
                        }
                    });
                }

                return true;
            }
            catch (Exception e)
            {
                this.Logger.LogError(e, nameof(NavigateWithCookieInternalAsync));
                return false;
            }
        }

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Gives the URL used by the public NavigateWithCookieAsync overload, by the reload, by the
        /// network-return navigation and by the key "1" redirect callback.
        /// </summary>
        public abstract string GetLaunchUrl();

        #endregion
        #region Private methods
        /// <summary>
        /// The button is only ever collapsed here, never shown: when a user-context cookie exists
        /// for the URI and the back button is visible, BackRequested is detached and the button
        /// hidden. Failures, for example when there is no current view, are logged.
        /// </summary>
        protected void DisableOrEnableBackButtonAsRequired(Uri uri)
        {
            try
            {
                var userContextCookie = WebViewCookieManager.GetUserContextCookie(uri);

                if (userContextCookie != null && SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility == AppViewBackButtonVisibility.Visible)
                {
                    SystemNavigationManager.GetForCurrentView().BackRequested -= BackRequested;
                    SystemNavigationManager.GetForCurrentView().AppViewBackButtonVisibility = AppViewBackButtonVisibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, nameof(DisableOrEnableBackButtonAsRequired));
            }
        }

        /// <summary>
        /// Only cookies the WebView already holds for the URI are changed; a USER_CATALOG_CONTEXT
        /// or HZN cookie that does not exist is not created, and a blank value from the token
        /// service leaves the cookie as it is. When WebView or its core is null, awaiting the null
        /// task throws, and the catch logs it.
        /// </summary>
        private async Task SetUccAndAccessTokenAsync(string uri)
        {
            try
            {
                string userCatalogContext = await TokenService.GetUserCatalogContextAsync();
                string accessToken = (await TokenService.GetIdmTokenAsync())?.AccessToken;

                IReadOnlyList<CoreWebView2Cookie> cookieList = await WebView?.CoreWebView2?.CookieManager?.GetCookiesAsync(uri);

                if (cookieList != null)
                {
                    for (int i = 0; i < cookieList.Count; i++)
                    {
                        if (cookieList[i].Name == "USER_CATALOG_CONTEXT" && !string.IsNullOrWhiteSpace(userCatalogContext))
                        {
                            cookieList[i].Value = userCatalogContext;
                            WebView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookieList[i]);
                        }
                        if (cookieList[i].Name == "HZN" && !string.IsNullOrWhiteSpace(accessToken))
                        {
                            cookieList[i].Value = accessToken;
                            WebView.CoreWebView2.CookieManager.AddOrUpdateCookie(cookieList[i]);
                        }
                    }
                }
                // Reset the access token as we dont need it any more.
                userCatalogContext = null;
                accessToken = null;
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(SetUccAndAccessTokenAsync));
            }
        }

        /// <summary>
        /// Copies every non-blank USER_CATALOG_CONTEXT cookie into the token service, one after
        /// another, so when there are several matches the last one stays. A missing core or cookie
        /// list throws and is caught, and the error is logged under the name of
        /// SetUccAndAccessTokenAsync.
        /// </summary>
        private async Task SetUccFromUrlAsync(string uri)
        {
            try
            {
                // Reads the cookies of the WebView2 itself, where the server set them.
                IReadOnlyList<CoreWebView2Cookie> cookieCollection = await WebView?.CoreWebView2?.CookieManager?.GetCookiesAsync(uri);

                for (int i = 0; i < cookieCollection.Count; i++)
                {
                    if (cookieCollection[i].Name == "USER_CATALOG_CONTEXT" && !string.IsNullOrWhiteSpace(cookieCollection[i].Value))
                    {
                        await this.TokenService.SetUserCatalogContextAsync(cookieCollection[i].Value);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(SetUccAndAccessTokenAsync));
            }
        }

        /// <summary>
        /// Sets the reload flag before navigating, so a later HandleNavigatedTo also shows the
        /// ring. The navigation runs through the UI dispatcher.
        /// </summary>
        private async Task ReloadViewAsync(GbWebViewBase obj, ReloadViewEvent @event)
        {
            try
            {
                this.Logger.LogInformation("Reload Event is triggered");
                this.reload = true;
                await UIDispatcher.SafeActionAsync(async () =>
                {
                    await NavigateWithCookieAsync(force: false, reload: true);
                });
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(ReloadViewAsync));
            }
        }

        /// <summary>
        /// Marking the request handled stops system back navigation while this handler is attached.
        /// </summary>
        private void BackRequested(object sender, BackRequestedEventArgs e)
        {
            try
            {
                e.Handled = true;
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex, nameof(BackRequested));
            }
        }

        /// <summary>
        /// Defaults to UnknownError; the dialog itself comes from the helper.
        /// </summary>
        private async Task ShowErrorAsync(AuthenticationRegistrationErrorCodes errorCode = AuthenticationRegistrationErrorCodes.UnknownError)
        {
            await GbWebViewBaseHelper.ShowError(errorCode);
        }

        /// <summary>
        /// An empty list posts nothing. The JSON is built before dispatching, and only the post to
        /// the page runs on the UI thread. A missing core skips the post without logging anything.
        /// </summary>
        private async Task ProcessAppStatusesAsync(List<AppInstallStatus> appInstallStatuses)
        {
            if (appInstallStatuses.Count > 0)
            {
                var appInstallStatusJson = JsonConvert.SerializeObject(appInstallStatuses);

                await UIDispatcher.SafeActionAsync(() =>
                {
                    try
                    {
                        if (WebView?.CoreWebView2 != null)
                        {
                            WebView.CoreWebView2.PostWebMessageAsJson(appInstallStatusJson);
                            this.Logger.LogInformation("Result sent from Lordadex app to setAppStatus JS is : {appStatus}", appInstallStatusJson);
                        }
                    }
                    catch (Exception e)
                    {
                        this.Logger.LogError(e, nameof(ProcessAppStatusesAsync));
                    }
                });
            }
        }

        #endregion 

        #region IDisposable
        /// <summary>
        /// The shared cleanup runs only when disposing is true: it releases the WebView reference
        /// and unregisters the three message types. Redirect callbacks and WebView event handlers
        /// are left attached. Later calls return at once because of _disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Logger.LogInformation("Disposing {page}", pageName);
                WebView = null;
                this.Messenger.Unregister<ReloadViewEvent>(this);
                this.Messenger.Unregister<NetworkStatusChangedEvent>(this);
                this.Messenger.Unregister<PublishAppInstallStatusEvent>(this);
            }

            _disposed = true;
        }

        /// <summary>
        /// Runs the managed cleanup and tells the runtime that no finalizer needs to run for this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
