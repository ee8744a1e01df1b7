/*
 * Shows the favorites web view page, or an app detail page when navigation passes an appId.
 * HandleNavigatedTo resets AppDetailsId, then fills it and the reload flag before the base class
 * handles the navigation. GetLaunchUrl turns that id into either the detail URL or the favorites
 * URL for this device.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Storage.Contract;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews
{
    public class GbFavoritesPageViewModel : GbWebViewBase
    {
        public GbFavoritesPageViewModel(
            ILogger<GbFavoritesPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            ITokenService tokenService,
            IMessenger messenger,
            IAppSettings appSettings,
            IGbWebViewBaseHelper gbWebViewBaseHelper,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandlerService)
            : base(logger, uiDispatcher, tokenService, messenger, appSettings, gbWebViewBaseHelper, greenBoxRedirectsHandlerService)
        {
            this.pageName = nameof(GbFavoritesPageViewModel);
        }

        /// <summary>
        /// Filled from the appId navigation parameter; when it is empty, GetLaunchUrl returns the
        /// favorites URL.
        /// </summary>
        public string AppDetailsId { get; set; }

        public void ErrorPageUserControl_RefreshPageClick(object? sender, EventArgs e)
        {
            // Refreshes with reload set and without forcing; the task is discarded, so the click
            // handler returns at once.
            _ = NavigateWithCookieAsync(force: false, reload: true);
        }
        public override void HandleNavigatedTo(Hub.Sdk.Navigation.NavigatedToEventArgs e)
        {
            // Cleared on each navigation so an earlier appId does not carry over to a later plain
            // navigation.
            AppDetailsId = string.Empty;
            try
            {
                NavigationParameters navigationParameters = null;
                if (e.Parameter != null)
                {
                    // A parameter of any other type becomes null here, and the page loads as plain
                    // favorites.
                    navigationParameters = e.Parameter as NavigationParameters;
                }

                if (navigationParameters != null && navigationParameters.ContainsKey("appId"))
                {
                    // Any appId counts, even with no other parameters, and reload is set before
                    // base.HandleNavigatedTo runs.
                    reload = true;
                    AppDetailsId = navigationParameters["appId"].ToString();
                }
                base.HandleNavigatedTo(e);
            }
            catch (Exception ex)
            {
                // Errors are logged, and base navigation is skipped when the exception comes
                // before it.
                Logger.LogError(ex, nameof(HandleNavigatedTo));
            }
        }

        public override string? GetLaunchUrl()
        {
            if (!string.IsNullOrEmpty(AppDetailsId))
            {
                return GbWebViewBaseHelper.WsEndpoints.GetAppDetailUrl(
                                                     deviceId: AppSettings.Udid,
                                                     deviceFamilyType: "WINRT",
                                                     appId: AppDetailsId);
            }
            return GbWebViewBaseHelper.WsEndpoints.GetFavoritesUrl(
                                                      deviceId: AppSettings.Udid,
                                                      deviceFamilyType: "WINRT");
        }
    }
}
