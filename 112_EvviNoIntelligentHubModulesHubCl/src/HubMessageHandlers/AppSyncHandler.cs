using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// This is AppSyncHandler class
    /// </summary>
    public class AppSyncHandler : IHubMessageHandler
    {
        /// <summary>
        /// This is constructor of AppSyncHandler
        /// </summary>
        /// <param name="logger">This is logger</param>
        /// <param name="messenger">This is messenger</param>
        /// <param name="accountDetailService">This is Account Detail Service</param>
        /// <param name="appSettings">This is app Settings</param>
        /// <param name="deviceStatusService">This is Device Status Service</param>
        public AppSyncHandler(ILogger<AppSyncHandler> logger, IMessenger messenger, IAccountDetailService accountDetailService, IAppSettings appSettings, IDeviceStatusService deviceStatusService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(accountDetailService, nameof(accountDetailService));
            Validator.ValidateObject(appSettings, nameof(appSettings));
            Validator.ValidateObject(deviceStatusService, nameof(deviceStatusService));

            this.logger = logger;
            Messenger = messenger;
            AccountDetailService = accountDetailService;
            AppSettings = appSettings;
            DeviceStatusService = deviceStatusService;
        }

        /// <summary>
        /// This is logger instance
        /// </summary>
        private ILogger<AppSyncHandler> logger { get; }

        /// <summary>
        /// This is Account Detail Service interface
        /// </summary>
        private IAccountDetailService AccountDetailService { get; }

        /// <summary>
        /// This is AppSettings interface
        /// </summary> 
        private IAppSettings AppSettings { get; }

        /// <summary>
        /// This is DeviceStatusService interface
        /// </summary>
        private IDeviceStatusService DeviceStatusService { get; }

        /// <summary>
        /// This is messenger
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// This is a handle message method used to handle HubMessage
        /// </summary>
        /// <param name="hubMessage">HubMessage object</param>
        public async void HandleMessage(HubMessage hubMessage)
        {
            // async void: the caller cannot await this or see failures, so every exception must be
            // caught and logged here.
            try
            {
                // Device status is refreshed first, because the enrollment check below reads
                // AppSettings.IsDeviceEnrolled afterwards.
                await DeviceStatusService.GetDeviceStatus(true).ConfigureAwait(false);

                // Account details are fetched only for an enrolled device.
                if (AppSettings.IsDeviceEnrolled)
                {
                    await AccountDetailService.GetAccountDetailsData().ConfigureAwait(false);
                }

                // The profile identifier is read from the message content; a null message or
                // missing content yields null and skips the sync event.
                var profileIdentifier = hubMessage?.Content?.StringValue;
                if (!string.IsNullOrEmpty(profileIdentifier))
                {
                    Messenger.Send<InvokeAppSyncEvent>(new (profileIdentifier));
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HandleMessage");
            }
        }
    }
}
