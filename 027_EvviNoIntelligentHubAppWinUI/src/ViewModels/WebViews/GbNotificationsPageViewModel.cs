/*
 * Shows the notifications web view page, or the For You page when the tenant customization enables
 * it. GetLaunchUrl caches the chosen URL in notificationsUrl and rebuilds it only when the reload
 * flag is set or nothing is cached yet.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews
{
    public class GbNotificationsPageViewModel : GbWebViewBase
    {
        /// <summary>
        /// Stays empty until the first GetLaunchUrl call fills it.
        /// </summary>
        private string notificationsUrl = string.Empty;
        public GbNotificationsPageViewModel(
            ILogger<GbNotificationsPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            ITokenService tokenService,
            IMessenger messenger,
            IAppSettings appSettings,
            IGbWebViewBaseHelper gbWebViewBaseHelper,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandlerService)
            : base(logger, uiDispatcher, tokenService, messenger, appSettings, gbWebViewBaseHelper, greenBoxRedirectsHandlerService)
        {
            this.pageName = "GbNotificationsPage";
        }
        public void ErrorPageUserControl_RefreshPageClick(object? sender, EventArgs e)
        {
            _ = NavigateWithCookieAsync(force: false, reload: true);
        }
        public override string? GetLaunchUrl()
        {
            // With reload false, a cached URL is returned even if ForYouFlagEnabled or Udid has
            // changed since it was built.
            if (reload || string.IsNullOrEmpty(notificationsUrl))
            {
                // For example, with ForYouFlagEnabled true the For You URL is cached, and with it
                // false the notifications URL is cached.
                notificationsUrl = AppSettings.TenantCustomizationResponse.ForYouFlagEnabled
                    ? GbWebViewBaseHelper.WsEndpoints.GetForYouUrl(deviceId: AppSettings.Udid,
                                                      deviceFamilyType: "WINRT")
                    : GbWebViewBaseHelper.WsEndpoints.GetNotificationsUrl(deviceId: AppSettings.Udid,
                                                      deviceFamilyType: "WINRT");

            }
            return notificationsUrl;
        }
    }
}
