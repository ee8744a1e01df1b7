using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// Success notification handler from CHC
    /// </summary>
    public class SuccessValidationHandler : IHubMessageHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SuccessValidationHandler" /> class.
        /// </summary>
        /// <param name="logger">Instance of Hub logger.</param>
        /// <param name="messenger">Instance for the <see cref="IMessenger"/>.</param>
        public SuccessValidationHandler(ILogger<SuccessValidationHandler> logger, IMessenger messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));

            this.logger = logger;
            Messenger = messenger;
        }

        /// <summary>
        /// Gets logger
        /// </summary>
        private ILogger<SuccessValidationHandler> logger { get; }

        /// <summary>
        /// Gets Messenger for product home view model to subscribe
        /// </summary>
        private IMessenger Messenger { get; }

        #region Methods

        /// <summary>
        /// Subscribes to Event from CHC
        /// </summary>
        /// <param name="hubMessage">Validated event from CHC</param>
        public void HandleMessage(HubMessage hubMessage)
        {
            // The message content is never read; any message routed here raises the validated
            // event.
            try
            {
                Messenger.Send(new ResponseValidatedEvent());
            }
            catch (OperationCanceledException exception)
            {
                logger.LogError(exception, nameof(HandleMessage));
            }
        }
        #endregion
    }
}
