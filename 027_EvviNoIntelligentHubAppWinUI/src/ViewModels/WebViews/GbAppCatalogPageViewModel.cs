/*
 * Drives the app catalog web view page. It chooses between an app detail URL and the catalog UI
 * URL, and keeps the ShowAppInstall flag for the install status panel in step with the rest of the
 * app through the messenger. Navigation parameters set that flag and the app id before the base
 * class navigates, and GetLaunchUrl then reads the id. The constructor registers two message
 * handlers that can change the flag from elsewhere, and Dispose unregisters both.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml.Input;
using System;
using System.Linq;
using EvviNo.IntelligentHub.App.Logic.Enums;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews
{
    public class GbAppCatalogPageViewModel : GbWebViewBase
    {
        bool showAppInstall = false;
        public GbAppCatalogPageViewModel(
            ILogger<GbAppCatalogPageViewModel> logger,
            IUIDispatcher uiDispatcher,
            ITokenService tokenService,
            IMessenger messenger,
            IAppSettings appSettings,
            IGbWebViewBaseHelper gbWebViewBaseHelper,
            IGreenBoxRedirectsHandlerService greenBoxRedirectsHandlerService)
            : base(logger, uiDispatcher, tokenService, messenger, appSettings, gbWebViewBaseHelper, greenBoxRedirectsHandlerService)
        {
            this.pageName = nameof(GbAppCatalogPageViewModel);
            // This handler only acts on events tagged "InstallMonitor", so the events this class
            // sends itself, tagged "GbAppCatalog", do not loop back into it.
            Messenger.Register<GbAppCatalogPageViewModel, ConditionalAppInstallStatusVisibilityEvent>(this, HandleAppInstallStatusVisibility);
            Messenger.Register<GbAppCatalogPageViewModel, ShowAppInstallEvent>(this, HandleLaunchInstallMonitor);
        }

        public string AppDetailsId { get; set; }

        public bool ShowAppInstall
        {
            get => showAppInstall; set
            {
                // Equal values are skipped, so a repeated set sends no duplicate event. For
                // example, a (true, "InstallMonitor") event sets the flag and sends (true,
                // "GbAppCatalog"), but if the flag was already true nothing is sent.
                if (value != showAppInstall)
                {
                    // The field changes inside the dispatcher action, and the event below is sent
                    // with the new value whenever that action runs.
                    this.UIDispatcher.SafeAction(() =>
                    {
                        SetProperty(ref showAppInstall, value);
                    });
                    //default : InitialVisibility is GbAppCatalog
                    Messenger.Send(new ConditionalAppInstallStatusVisibilityEvent((value, "GbAppCatalog")));
                }
            }
        }

        /// <summary>
        /// Any tap on the web view hides the install status panel, and the setter tells listeners
        /// about it.
        /// </summary>
        public void WebView_Tapped(object sender, TappedRoutedEventArgs e)
        {
            ShowAppInstall = false;
        }

        public void ErrorPageUserControl_RefreshPageClick(object? sender, EventArgs e)
        {
            _ = NavigateWithCookieAsync(force: false, reload: true);
        }
        public override void HandleNavigatedTo(Hub.Sdk.Navigation.NavigatedToEventArgs e)
        {
            // Cleared first so a navigation without an appId falls back to the catalog URL instead
            // of the previous app's detail page.
            AppDetailsId = string.Empty;
            try
            {
                NavigationParameters navigationParameters = null;
                if (e.Parameter != null)
                {
                    navigationParameters = e.Parameter as NavigationParameters;
                }

                if (navigationParameters != null && navigationParameters.Any())
                {
                    if (navigationParameters.ContainsKey("ToastNotificationType"))
                    {
                        ToastNotificationType toastNotificationType;
                        // A value that does not parse, or any other toast type, leaves the flag
                        // alone; only install success or failure opens the panel.
                        if (Enum.TryParse<ToastNotificationType>(navigationParameters["ToastNotificationType"].ToString(), out toastNotificationType))
                        {
                            if (toastNotificationType == ToastNotificationType.AppInstallationSuccessful || toastNotificationType == ToastNotificationType.AppInstallationFailed)
                            {
                                ShowAppInstall = true;
                            }
                        }
                    }
                    if (navigationParameters.ContainsKey("appId"))
                    {
                        // Both values are in place before base.HandleNavigatedTo runs, and
                        // GetLaunchUrl then returns the detail URL for this id.
                        reload = true;
                        AppDetailsId = navigationParameters["appId"].ToString();
                    }
                }
                base.HandleNavigatedTo(e);
            }
            catch (Exception ex)
            {
                // An exception anywhere above is logged, and if it was thrown before
                // base.HandleNavigatedTo, that call is skipped.
                Logger.LogError(ex, nameof(HandleNavigatedTo));
            }
        }

        public override string? GetLaunchUrl()
        {
            // An empty AppDetailsId, as set at the start of every navigation, selects the general
            // catalog UI URL for this device.
            if (!string.IsNullOrEmpty(AppDetailsId))
            {
                return GbWebViewBaseHelper.WsEndpoints.GetAppDetailUrl(
                                                     deviceId: AppSettings.Udid,
                                                     deviceFamilyType: "WINRT",
                                                     appId: AppDetailsId);
            }
            return GbWebViewBaseHelper.WsEndpoints.GetUiUrl(
                                                      deviceId: AppSettings.Udid,
                                                      deviceFamilyType: "WINRT");
        }

        private void HandleLaunchInstallMonitor(object obj, ShowAppInstallEvent showAppInstallEvent)
        {
            ShowAppInstall = true;
        }

        private void HandleAppInstallStatusVisibility(object obj, ConditionalAppInstallStatusVisibilityEvent conditionalAppInstallStatusVisibilityEvent)
        {
            if (conditionalAppInstallStatusVisibilityEvent.Value.Item2 == "InstallMonitor")
            {
                // The value is copied as it is, so the install monitor can both show and hide the
                // panel.
                ShowAppInstall = conditionalAppInstallStatusVisibilityEvent.Value.Item1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Both subscriptions are removed only on the disposing path, and the base dispose is
            // reached only while _disposed is false.
            if (!_disposed)
            {
                if (disposing)
                {
                    Messenger.Unregister<ConditionalAppInstallStatusVisibilityEvent>(this);
                    Messenger.Unregister<ShowAppInstallEvent>(this);
                }
                base.Dispose(disposing);
            }
        }
    }
}
