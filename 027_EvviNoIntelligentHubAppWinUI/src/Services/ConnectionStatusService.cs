/*
 * Tracks whether the machine has internet access and publishes changes. The constructor validates
 * its dependencies, subscribes to the static NetworkStatusChanged event, and stores the current
 * status in AppSettings.NetworkAccessStatus without sending any message. Each change event
 * recomputes the status and, only when it differs from the stored value, stores it and sends a
 * NetworkStatusChangedEvent through the messenger. IsConnectedToInternet does not read the stored
 * value. It queries the connection profile again on every call.
 */
using System;
using Windows.Networking.Connectivity;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class ConnectionStatusService : IConnectionStatusService
    {
        public ConnectionStatusService(
            ILogger<ConnectionStatusService> logger,
            IAppSettings appSettings,
            IMessenger messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Logger = logger;

            Validator.ValidateObject(appSettings, nameof(appSettings));
            AppSettings = appSettings;

            Validator.ValidateObject(messenger, nameof(messenger));
            Messenger = messenger;

            // KEEP THIS -=/+= ...
            NetworkInformation.NetworkStatusChanged -= NetworkInformationOnNetworkStatusChanged;
            // The handler is an instance method, so the static event holds a reference to this
            // service for as long as it stays subscribed.
            NetworkInformation.NetworkStatusChanged += NetworkInformationOnNetworkStatusChanged;
            var networkInformation = CanAccessInternet();
            // The initial value is written directly, so subscribers get no event for the starting
            // state.
            AppSettings.NetworkAccessStatus = networkInformation;
        }

        private IAppSettings AppSettings { get; }

        private IMessenger Messenger { get; }

        private ILogger<ConnectionStatusService> Logger { get; }

        public bool IsConnectedToInternet()
        {
            var networkInformation = CanAccessInternet();
            // Only InternetAccess counts as connected, and every other status, including None
            // after a failure, gives false.
            return networkInformation == NetworkAccessStatus.InternetAccess;
        }

        /// <summary>
        /// Maps the connectivity level to NetworkAccessStatus by enum name, so it depends on the
        /// two enums sharing member names. No profile counts as None, and so does a failure.
        /// </summary>
        private NetworkAccessStatus CanAccessInternet()
        {
            var status = NetworkAccessStatus.None;
            try
            {
                var connectionProfile = NetworkInformation.GetInternetConnectionProfile();
                var networkAccessLevel = connectionProfile?.GetNetworkConnectivityLevel()
                                                          ?? NetworkConnectivityLevel.None;
                // If the name has no match, TryParse leaves status at its default value, None.
                Enum.TryParse(networkAccessLevel.ToString(), out status);
                return status;
            }
            catch (Exception e)
            {
                // The exception is logged with the method name as its message, and status is
                // returned still at None.
                Logger.LogError(e, nameof(CanAccessInternet));
            }

            return status;
        }

        private void NetworkInformationOnNetworkStatusChanged(object sender)
        {
            var networkInformation = CanAccessInternet();
            // The comparison stops duplicate events when the system raises the change event
            // without the level actually changing.
            if (networkInformation != AppSettings.NetworkAccessStatus)
            {
                AppSettings.NetworkAccessStatus = networkInformation;
                Messenger.Send(new NetworkStatusChangedEvent(networkInformation));
            }
        }
    }
}
