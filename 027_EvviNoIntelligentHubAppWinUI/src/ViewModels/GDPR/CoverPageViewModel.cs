/*
 * Backs the GDPR cover page by turning each of its three commands into a message sent on the
 * injected messenger, and by showing the stored analytics preference as text. It never navigates
 * itself. GdprPageViewModel receives the show-page messages and moves its frame.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Events;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR
{
    internal class CoverPageViewModel : ObservableObject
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

        public RelayCommand OpenPrivacyCommand
        {
            get;
        }

        public RelayCommand OpenAnalyticsCommand
        {
            get;
        }

        public RelayCommand BackCommand
        {
            get;
        }

        public CoverPageViewModel(IMessenger messenger, IPrivacySettings privacySettings, IPageProperties pageProperties)
        {
            // Each dependency passes through Validator.ValidateObject before it is stored, in
            // parameter order, and the commands are built only afterwards.
            Validator.ValidateObject(messenger, "messenger");
            Messenger = messenger;
            Validator.ValidateObject(privacySettings, "privacySettings");
            UserPrivacySettings = privacySettings;
            Validator.ValidateObject(pageProperties, "pageProperties");
            PageProperties = pageProperties;

            OpenPrivacyCommand = new RelayCommand(OpenPrivacy);
            OpenAnalyticsCommand = new RelayCommand(OpenAnalytics);
            BackCommand = new RelayCommand(OnBackClicked);
        }

        /// <summary>
        /// Back sends the leave-GDPR message rather than a show-page message, so it exits the whole
        /// flow instead of returning to an earlier page.
        /// </summary>
        private void OnBackClicked()
        {
            Messenger.Send(new NavigateOutOfGdprEvent());
        }

        /// <summary>
        /// The text is rebuilt from the enum name on every read, and nothing here raises
        /// PropertyChanged for it, so a binding shows the preference as it was when the binding
        /// read it.
        /// </summary>
        public string CollectAnalyticsStatus
        {
            get
            {
                return UserPrivacySettings.DataAnalyticsPreference.ToString();
            }
        }

        /// <summary>
        /// GdprPageViewModel maps this message to a navigation to PrivacyDetailsPage.
        /// </summary>
        private void OpenPrivacy()
        {
            Messenger.Send(new ShowPrivacyPageEvent());
        }

        private void OpenAnalytics()
        {
            Messenger.Send(new ShowDataAnalyticsPageEvent());
        }
    }
}
