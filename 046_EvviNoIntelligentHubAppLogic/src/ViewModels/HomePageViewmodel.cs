/*
 * Backs a home page that hosts a web view of the tenant's custom tab URL, which it reads from
 * AppSettings.TenantCustomizationResponse. GetHomePageUrl turns the progress ring on and returns
 * the URL passed through AppendHttps, or flags an error when no URL is set. The view's navigation
 * callbacks then clear the ring and set or clear the error state, and ShouldNavigateOutOfWebView
 * decides whether a link leaves the configured page. The constructor subscribes to
 * TenantCustomizationsChangedEvent so that onHomePageUrlChanged can tell the view to reload, and
 * Dispose removes that subscription. The bindable setters write and notify inside
 * UIDispatcher.SafeAction.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels
{
    public class HomePageViewModel : ObservableObject, IDisposable
    {
        private bool disposedValue;
        private string errorStatus;
        private bool isErrorOccurred;
        private bool isProgressRingVisible;

        public HomePageViewModel(
            ILogger<HomePageViewModel> logger,
            IAppSettings appSettings,
            IUIDispatcher dispatcher,
            ITenantCustomizationService tenantCustomizationService,
            IMessenger messenger)
        {
            //Basic Input Validation
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(dispatcher, nameof(dispatcher));
            Validator.ValidateObject(tenantCustomizationService, nameof(tenantCustomizationService));
            Validator.ValidateObject(messenger, nameof(messenger));
            Logger = logger;
            AppSettings = appSettings;
            UIDispatcher = dispatcher;
            TenantCustomizationService = tenantCustomizationService;
            Messenger = messenger;

            // Registered once per instance with this as recipient; the handler ignores the
            // recipient argument and forwards only the event's Value, and it stays registered
            // until Dispose(true) unregisters it.
            Messenger.Register<HomePageViewModel, TenantCustomizationsChangedEvent>(this, (org, @event) => TenantCustomizationChanged(@event.Value));
        }

        public string ErrorStatus
        {
            get => errorStatus;
            set => UIDispatcher.SafeAction(() => SetProperty(ref errorStatus, value));
        }

        /// <summary>
        /// Plain auto-property with no change notification, unlike the dispatched properties around
        /// it; it becomes true only when a navigation completes.
        /// </summary>
        public bool FirstLaunchCompleted
        {
            get; set;
        }

        public bool IsErrorOccurred
        {
            get => isErrorOccurred;
            set => UIDispatcher.SafeAction(() => SetProperty(ref isErrorOccurred, value));
        }

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            set => UIDispatcher.SafeAction(() => SetProperty(ref isProgressRingVisible, value));
        }

        public ILogger<HomePageViewModel> Logger { get; }
        private IAppSettings AppSettings { get; }
        public IMessenger Messenger { get; }
        private ITenantCustomizationService TenantCustomizationService { get; }

        private IUIDispatcher UIDispatcher { get; }

        public event EventHandler onHomePageUrlChanged;

        public string GetHomePageUrl()
        {
            // The ring stays on after a URL is returned; OnHomePageNavigationCompleted,
            // OnHomePageNavigationFailed or an outbound ShouldNavigateOutOfWebView result turns it
            // off later.
            IsProgressRingVisible = true;

            var homePageUrl = AppSettings.TenantCustomizationResponse?.CustomTabUrl ?? string.Empty;
            Logger.LogInformation("HomePageUrl {url}", homePageUrl ?? string.Empty);

            // A null response, a null URL and a blank URL all end here, with an error whose status
            // text is empty.
            if (string.IsNullOrWhiteSpace(homePageUrl))
            {
                IsProgressRingVisible = false;
                ShowErrorMessage();
                return string.Empty;
            }

            return homePageUrl.AppendHttps();
        }

        public void OnHomePageNavigationCompleted(string uri)
        {
            try
            {
                FirstLaunchCompleted = true;
                IsProgressRingVisible = false;
                IsErrorOccurred = false;
                Logger.LogInformation("Navigation Completed for {uri}", uri ?? "Missing URL");
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "OnHomePageNavigationCompleted");
            }
        }

        public void OnHomePageNavigationFailed(string uri, string errorStatus)
        {
            Logger.LogInformation("Navigation Failed for {uri} {errorStatus}", uri ?? "Missing URI", errorStatus);
            IsProgressRingVisible = false;
            ShowErrorMessage(errorStatus);
        }

        public bool ShouldNavigateOutOfWebView(Uri uri)
        {
            try
            {
                Logger.LogInformation("Navigation Starting for {uri}", uri?.AbsoluteUri ?? "Missing URI");
                var customTabUrl = AppSettings.TenantCustomizationResponse?.CustomTabUrl ?? string.Empty;
                // With no configured URL the empty string reaches the Uri constructor, which
                // throws UriFormatException; the catch below logs it and the method returns false,
                // so navigation stays in the web view.
                var WhiteListedDomainUri = new Uri(string.IsNullOrWhiteSpace(customTabUrl) ? customTabUrl : customTabUrl.AppendHttps());
                // A null uri makes both comparisons null rather than false, so it never leaves the
                // web view. Otherwise a mismatch in either host or path-and-query counts as
                // outbound: for example, the same host with an extra query string differs in
                // PathAndQuery and returns true.
                if (uri?.Host?.Equals(WhiteListedDomainUri.Host) == false || uri?.PathAndQuery?.Equals(WhiteListedDomainUri.PathAndQuery) == false)
                {
                    IsProgressRingVisible = false;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "ShouldNavigateOutOfWebView");
            }

            return false;
        }

        internal void TenantCustomizationChanged(TenantCustomizationChangeStatus args)
        {
            // The view is told to reload only when the custom tab is shown and its URL changed; a
            // hidden tab or an unchanged URL raises nothing.
            if (!args.NewTenantCustomization.HideCustomTab && args.CustomTabUrlChanged)
            {
                onHomePageUrlChanged?.Invoke(this, new EventArgs());
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless, and unregistering happens only on
            // the first call with disposing true.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Messenger.Unregister<TenantCustomizationsChangedEvent>(this);
                }

                disposedValue = true;
            }
        }

        private void ShowErrorMessage(string errorStatus = "")
        {
            ErrorStatus = errorStatus;
            IsErrorOccurred = true;
        }
    }
}
