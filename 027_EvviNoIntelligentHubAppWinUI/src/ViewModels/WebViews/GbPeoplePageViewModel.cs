/*
 * Shows the people web view page for this device. GetLaunchUrl always builds the people URL from
 * the device Udid and "WINRT", using no navigation parameters or cached state.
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
    public class GbPeoplePageViewModel : GbWebViewBase
    {
        public GbPeoplePageViewModel(
            ILogger<GbPeoplePageViewModel> logger,
            IUIDispatcher uiDispatcher,
            ITokenService tokenService,
            IMessenger messenger,
            IAppSettings appSettings,
            IGbWebViewBaseHelper gbWebViewBaseHelper,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandlerService)
            : base(logger, uiDispatcher, tokenService, messenger, appSettings, gbWebViewBaseHelper, greenBoxRedirectsHandlerService)
        {
            this.pageName = "GbPeoplePage";
        }

        public override string? GetLaunchUrl()
        {
            // Rebuilt on each call, so a changed Udid is picked up straight away.
            return GbWebViewBaseHelper.WsEndpoints.GetPeopleUrl(
                                                    deviceId: AppSettings.Udid,
                                                    deviceFamilyType: "WINRT");
        }
        public void ErrorPageUserControl_RefreshPageClick(object? sender, EventArgs e)
        {
            // Refreshes with reload set and without forcing; the returned task is not awaited, so
            // the click handler returns before the navigation ends.
            NavigateWithCookieAsync(force: false, reload: true);
        }
    }
}
