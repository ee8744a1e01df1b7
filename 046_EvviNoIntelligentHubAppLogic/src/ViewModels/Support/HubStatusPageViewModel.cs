/*
 * Backs the hub status support page by keeping two flags, a progress ring and a failure marker, in
 * step with navigation callbacks. HandleNavigatedTo shows the ring, and then NavigationCompleted
 * or NavigationFailed hides it and records the outcome. Each flag setter passes its SetProperty
 * call through the UI dispatcher's SafeAction. The class also exposes a back command, the path of
 * the HTML status report in the app's local folder, and a method that asks the hub platform for a
 * status report and logs the reply.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;




namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Support
{
    /// <summary>
    /// HubStatusPageViewModel 
    /// </summary>
    public class HubStatusPageViewModel : ObservableObject, INavigationAware
    {
        public HubStatusPageViewModel(ILogger<HubStatusPageViewModel> logger, IUIDispatcher uIDispatcher,
            IHubClientPlatformCommunicationOperations hubClientPlatformCommunication)
        {
            // Each dependency goes through Validator.ValidateObject before any field is stored or
            // the command is built.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(uIDispatcher, nameof(uIDispatcher));
            Validator.ValidateObject(hubClientPlatformCommunication, nameof(hubClientPlatformCommunication));

            this.logger = logger;
            this.UiDispatcher = uIDispatcher;
            this.HubClientPlatformCommunication= hubClientPlatformCommunication;
            // The command only forwards to GoBack, and its public setter lets a caller swap in
            // another command.
            BackCommand = new RelayCommand(() => GoBack());
        }

        // bool to track if the is loading is in progress
        private bool isProgressRingVisible;

        public bool IsProgressRingVisible
        {
            get => isProgressRingVisible;
            // The field is written inside the dispatcher callback, and SetProperty raises
            // PropertyChanged only when the new value differs from the stored one.
            set => this.UiDispatcher.SafeAction(() => SetProperty(ref isProgressRingVisible, value));
        }

        // bool to track if the loading has failed
        private bool loadingFailed;

        public bool LoadingFailed
        {
            get => loadingFailed;
            set => this.UiDispatcher.SafeAction(() => SetProperty(ref loadingFailed, value));
        }

        /// <summary>
        /// Navigate back to the previous page
        /// </summary>
        private void GoBack()
        {
            // Goes back through the static Experience type rather than through an injected
            // service.
            EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Experience.GoBack();
        }

        public RelayCommand BackCommand { get; set; }

        private ILogger<HubStatusPageViewModel> logger { get; }

        public IUIDispatcher UiDispatcher { get; }

        private IHubClientPlatformCommunicationOperations HubClientPlatformCommunication { get; }

       
        // Hub status generated locale path
        public string HubStatusLocation
        {
            get
            {
                // The path is rebuilt on every read, so "<localFolder>" yields
                // "<localFolder>\reports\HubStatus.html", and the file is not checked for
                // existence here.
                string hubReports = Windows.Storage.ApplicationData.Current.LocalFolder.Path;
                hubReports += "\\reports\\HubStatus.html";
                return hubReports;

            }
        }


        public async Task GenerateHubStatusReport()
        {
            // Sends the message name with a payload of true and awaits a bool reply;
            // ConfigureAwait(false) lets the logging continuation run off the UI thread, which
            // touches no bound state.
            var eventresult = await HubClientPlatformCommunication.SendMessageAsync<bool, bool>("Evteto.Hub.HubStatus",true).ConfigureAwait(false);
            logger.LogCritical("{event} event triggered. Result : {result}", "Evteto.Hub.HubStatus", eventresult);

        }
        
        public void NavigationFailed()
        {
            // A failed navigation hides the ring and raises the failure flag for the view.
            IsProgressRingVisible = false;
            LoadingFailed = true;
        }

        public void NavigationCompleted()
        {
            IsProgressRingVisible = false;
            LoadingFailed = false;
        }

        public void HandleNavigatedTo(NavigatedToEventArgs e)
        {
            // Entering the page shows the ring and clears any failure left over from an earlier
            // visit.
            IsProgressRingVisible = true;
            LoadingFailed = false;

        }

        /// <summary>
        /// Leaving the page changes no state.
        /// </summary>
        public void HandleNavigatingFrom(NavigatingFromEventArgs e)
        {
        }
    }
}
