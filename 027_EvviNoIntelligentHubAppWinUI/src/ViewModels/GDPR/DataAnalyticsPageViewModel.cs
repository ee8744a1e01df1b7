/*
 * Backs the data-analytics consent page. Agree and Not now both write the chosen
 * DataAnalyticsStates value into the shared privacy settings, then send either the cover-page
 * message or the leave-GDPR message. The choice depends on the static
 * GdprModuleConfig.ShowCoverPage flag, which GdprPageViewModel.HandleNavigatedTo sets before this
 * page is reached. Its third command asks the host to show a fixed privacy-notice URL.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Enums;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR
{
    internal class DataAnalyticsPageViewModel : ObservableObject
    {
        private IMessenger Messenger
        {
            get;
        }
        private IPrivacySettings UserPrivacySettings
        {
            get;
        }
        public IPageProperties PageProperties
        {
            get;
        }

        public RelayCommand AgreeCommand
        {
            get;
        }

        public RelayCommand NotNowCommand
        {
            get;
        }

        public RelayCommand OpenPrivacyLinkCommand
        {
            get;
        }

        protected IUIDispatcher UiDispatcher
        {
            get;
        }

        /// <summary>
        /// Backing field that is written only inside the dispatcher action below, never directly.
        /// </summary>
        private bool isProgressRingVisible;

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            // The SetProperty call is handed to UiDispatcher.SafeAction, so the stored value and
            // its change notification follow whenever that action runs.
            set =>
                UiDispatcher.SafeAction(() =>
                {
                    _ = SetProperty(ref isProgressRingVisible, value);
                });
        }

        public DataAnalyticsPageViewModel(IMessenger messenger, IPrivacySettings privacySettings, IPageProperties pageProperties, IUIDispatcher dispatcher)
        {
            Validator.ValidateObject(messenger, "messenger");
            Messenger = messenger;
            Validator.ValidateObject(privacySettings, "privacySettings");
            UserPrivacySettings = privacySettings;
            Validator.ValidateObject(pageProperties, "pageProperties");
            PageProperties = pageProperties;
            Validator.ValidateObject(dispatcher, "dispatcher");
            UiDispatcher = dispatcher;

            AgreeCommand = new RelayCommand(Agree);
            NotNowCommand = new RelayCommand(NotNow);
            OpenPrivacyLinkCommand = new RelayCommand(OpenPrivacyLink);
            // Starts the ring hidden through the same dispatcher path, which is why the dispatcher
            // must be stored before this line.
            IsProgressRingVisible = false;
        }

        /// <summary>
        /// GdprPageViewModel passes the whole ShowUrlPageEvent, with these parameters inside it, as
        /// the navigation parameter for UrlPage.
        /// </summary>
        private void OpenPrivacyLink()
        {
            Messenger.Send(new ShowUrlPageEvent(new ShowUrlParameters()
            {
                Url = "https://www.renvivan.com/trust-center/#privacy-notices",
                PageSource = PageSource.RenvivanTrustCenter
            }));
        }

        /// <summary>
        /// The ring is shown before the preference is written and is not hidden again here, because
        /// the handler then sends a navigation message.
        /// </summary>
        private void Agree()
        {
            IsProgressRingVisible = true;
            SetPreferenceAndNavigateToClient(DataAnalyticsStates.Optin);
        }

        /// <summary>
        /// The preference is written before either message is sent, so the cover page reads the new
        /// value. For example, with ShowCoverPage true, choosing Optin returns to the cover page
        /// with its status showing Optin. With ShowCoverPage false, the flow exits instead.
        /// </summary>
        private void SetPreferenceAndNavigateToClient(DataAnalyticsStates value)
        {
            UserPrivacySettings.DataAnalyticsPreference = value;
            if (GdprModuleConfig.ShowCoverPage)
            {
                Messenger.Send(new ShowCoverPageEvent());
            }
            else
            {
                Messenger.Send(new NavigateOutOfGdprEvent());
            }
        }

        /// <summary>
        /// Mirrors Agree, but stores NotNow.
        /// </summary>
        private void NotNow()
        {
            IsProgressRingVisible = true;
            SetPreferenceAndNavigateToClient(DataAnalyticsStates.NotNow);
        }
    }
}
