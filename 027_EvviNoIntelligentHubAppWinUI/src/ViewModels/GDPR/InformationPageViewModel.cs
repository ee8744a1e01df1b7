/*
 * Backs the information page that lists privacy detail items. HandleNavigatedTo reads the
 * InfoPageType from the ShowInfoPageEvent passed as the navigation parameter and copies the
 * matching list from the privacy-details configuration into DetailsList for binding. Back sends
 * the privacy-page message, which returns the host frame to the privacy details page.
 */
using System.Collections.ObjectModel;

using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Navigation;

using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR
{
    internal class InformationPageViewModel : ObservableObject
    {

        private IMessenger Messenger
        {
            get;
        }
        private readonly IPrivacyDetailsPageConfig privacyDetailsPageConfig;
        public IPageProperties PageProperties
        {
            get;
        }

        /// <summary>
        /// The collection is replaced as a whole on each navigation rather than edited in place, so
        /// SetProperty raises one change notification for the new list.
        /// </summary>
        private ObservableCollection<IPrivacyDetailsItemContent> detailsList;
        public ObservableCollection<IPrivacyDetailsItemContent> DetailsList
        {

            get { return detailsList; }
            set
            {
                _ = SetProperty(ref detailsList, value);
            }
        }
        public RelayCommand BackCommand
        {
            get;
        }

        public InformationPageViewModel(IMessenger messenger, IPrivacyDetailsPageConfig privacyDetailsPageConfig, IPageProperties pageProperties)
        {
            Validator.ValidateObject(messenger, "messenger");
            Validator.ValidateObject(privacyDetailsPageConfig, "privacyDetailsPageConfig");
            Validator.ValidateObject(pageProperties, "pageProperties");
            Messenger = messenger;
            this.privacyDetailsPageConfig = privacyDetailsPageConfig;
            PageProperties = pageProperties;
            BackCommand = new RelayCommand(OnBackClicked);
        }

        private void OnBackClicked()
        {
            Messenger.Send(new ShowPrivacyPageEvent());
        }

        /// <summary>
        /// The parameter must be a ShowInfoPageEvent, otherwise the cast throws, and a null
        /// argument throws as well. A type matched by no case leaves DetailsList as it was. Each
        /// case copies the configured items into a new ObservableCollection, so the configuration's
        /// own list is not bound directly.
        /// </summary>
        public void HandleNavigatedTo(NavigationEventArgs e)
        {
            switch (((ShowInfoPageEvent)e.Parameter).Value)
            {
                case InfoPageType.AppPermissions:
                    DetailsList = new ObservableCollection<IPrivacyDetailsItemContent>(privacyDetailsPageConfig.AppPermissions);
                    break;
                case InfoPageType.DataCollected:
                    DetailsList = new ObservableCollection<IPrivacyDetailsItemContent>(privacyDetailsPageConfig.DataCollectionSummary);
                    break;
                case InfoPageType.DCDisclosure:
                    DetailsList = new ObservableCollection<IPrivacyDetailsItemContent>(privacyDetailsPageConfig.DataCollectionSummary);
                    break;
            }
        }
    }
}
