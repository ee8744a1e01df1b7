/*
 * Shows the support web view page and sends any new window the page asks for to the system
 * launcher instead of a web view window. The launcher service is the only dependency beyond the
 * base class, and only the new window handler uses it.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Web.WebView2.Core;
using System;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews
{
    public class GbSupportPageViewModel : GbWebViewBase
    {
        private ILauncherService LauncherService { get; }
        public GbSupportPageViewModel(
            ILogger<GbSupportPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            ITokenService tokenService,
            IMessenger messenger,
            IAppSettings appSettings,
            IGbWebViewBaseHelper gbWebViewBaseHelper,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandlerService,
            ILauncherService launcherService)
            : base(logger, uiDispatcher, tokenService, messenger, appSettings, gbWebViewBaseHelper, greenBoxRedirectsHandlerService)
        {
            LauncherService = launcherService;
            this.pageName = "GbSupportPage";
        }
        protected override async void WebView_NewWindowRequested(CoreWebView2 sender, CoreWebView2NewWindowRequestedEventArgs args)
        {
            // Null args are logged as "missing URI", and then nothing else happens.
            Logger.LogInformation("New Window is requested by webview {uri}.", args?.Uri ?? "missing URI");
            try
            {
                if (args != null)
                {
                    // Marked handled before launching so the web view does not open its own
                    // window; a malformed URI makes new Uri throw, the error is logged, and
                    // nothing is launched.
                    args.Handled = true;
                    await LauncherService.LaunchUriAsync(new Uri(args?.Uri));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, nameof(WebView_NewWindowRequested));
            }
        }
        public override string? GetLaunchUrl()
        {
            // Built fresh on each call from the device Udid and "WINRT".
            return GbWebViewBaseHelper.WsEndpoints.GetSupportUrl(
                                                 deviceId: AppSettings.Udid,
                                                 deviceFamilyType: "WINRT");
        }
        public void ErrorPageUserControl_RefreshPageClick(object? sender, EventArgs e)
        {
            // Refreshes with reload set and without forcing; the task is not awaited, so the click
            // handler returns at once.
            NavigateWithCookieAsync(force: false, reload: true);
        }
    }
}
