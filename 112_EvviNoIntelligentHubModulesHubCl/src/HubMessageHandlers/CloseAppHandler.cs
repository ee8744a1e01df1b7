using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using System;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// This is Close app handler which handles the close app hub command
    /// </summary>
    public class CloseAppHandler : IHubMessageHandler
    {
        /// <summary>
        /// This is an implicit constructor having logger and application tunnel messenger
        /// </summary>
        /// <param name="logger">ILogger</param>
        /// <param name="messenger">IMessenger</param>
        public CloseAppHandler(ILogger<CloseAppHandler> logger, IMessenger messenger)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            this.logger = logger;
            Messenger = messenger;
        }

        /// <summary>
        /// This is an logger instance
        /// </summary>
        private ILogger<CloseAppHandler> logger { get; }

        /// <summary>
        /// This is an application tunnel messenger
        /// </summary>
        private IMessenger Messenger { get; }

        /// <summary>
        /// This event handler handles the close app hub command
        /// </summary>
        /// <param name="hubMessage">close app hub command</param>
        public void HandleMessage(HubMessage hubMessage)
        {
            try
            {
                // The message content is ignored; any close-app message publishes
                // InvokeCloseAppEvent.
                Messenger.Send<InvokeCloseAppEvent>(new ());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "HandleMessage");
            }
        }
    }
}
