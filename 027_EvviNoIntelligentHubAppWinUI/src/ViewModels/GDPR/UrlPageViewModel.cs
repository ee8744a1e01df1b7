/*
 * Backs a page that shows an address from the privacy flow. On navigation it takes the URL and
 * source page from a ShowUrlPageEvent parameter, or falls back to a default privacy address. Its
 * back command sends a messenger event that returns to the page it came from. The progress ring
 * flag is updated through the UI dispatcher.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR
{
    internal class UrlPageViewModel : ObservableObject
    {
        private bool isProgressRingVisible = false;
        private PageSource pageSource;

        /// <summary>
        /// Each dependency is passed to Validator.ValidateObject before it is stored.
        /// </summary>
        public UrlPageViewModel(ILogger<UrlPageViewModel> logger, IMessenger messenger,
            IPageProperties pageProperties,
            IUIDispatcher uiDispatcher)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(messenger, nameof(messenger));
            Messenger = messenger;

            Validator.ValidateObject(pageProperties, nameof(pageProperties));
            PageProperties = pageProperties;

            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            UiDispatcher = uiDispatcher;

            BackCommand = new RelayCommand(OnBackClicked);
        }

        public RelayCommand BackCommand { get; }
        private IMessenger Messenger { get; }
        public ILogger<UrlPageViewModel> Logger { get; }
        public IPageProperties PageProperties { get; }
        public IPrivacyDetailsPageConfig PrivacyDetailsPageConfig { get; }
        protected IUIDispatcher UiDispatcher { get; }
        public string Url { get; set; }

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            // The setter routes SetProperty and its change notification through
            // UiDispatcher.SafeAction, while the getter reads the field directly.
            set => UiDispatcher.SafeAction(() =>
            {
                SetProperty(ref isProgressRingVisible, value);
            });
        }

        /// <summary>
        /// Only PrivacyNotice returns to the privacy page; every other source, including the
        /// default PrivacyTrackingPage, goes to the data analytics page.
        /// </summary>
        private void OnBackClicked()
        {
            if (pageSource == PageSource.PrivacyNotice)
            {
                Messenger.Send(new ShowPrivacyPageEvent());
            }
            else
            {
                Messenger.Send(new ShowDataAnalyticsPageEvent());
            }
        }

        public void HandleNavigatedTo(NavigationEventArgs e)
        {
            // A null e or parameter yields null and the defaults below; a parameter of another
            // type makes the direct cast throw InvalidCastException.
            var showUrlParameters = ((ShowUrlPageEvent)e?.Parameter)?.Value;
            if (showUrlParameters != null)
            {
                Url = showUrlParameters.Url;
                pageSource = showUrlParameters.PageSource;
            }
            else
            {
                Url = "https://www.vendor.example/trust-center/#privacy-notices";
                pageSource = PageSource.PrivacyTrackingPage;
            }

            Logger.LogInformation("{Url}  {pageSource}", Url, pageSource);
        }
    }
}
