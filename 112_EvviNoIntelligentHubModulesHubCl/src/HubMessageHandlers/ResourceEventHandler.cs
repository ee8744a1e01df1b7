using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.HubApi.Apps;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// Represents resource event notification from hub
    /// </summary>
    public class ResourceEventHandler : IHubMessageHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceEventHandler" />class.
        /// </summary>
        /// <param name="logger">The hub logger.</param>
        /// <param name="messenger">Message broker service</param>
        public ResourceEventHandler(ILogger<ResourceEventHandler> logger, IMessenger messenger)
        {
            this.logger = logger;
            Messenger = messenger;
        }

        /// <summary>
        /// Gets the logger implementation from the hub host eg CHCM/CHEM/CHDM
        /// </summary>
        private ILogger<ResourceEventHandler> logger { get; }

        /// <summary>
        /// Gets message broker service for communication between view models
        /// </summary>
        private IMessenger Messenger { get; }

        #region public methods

        /// <summary>
        /// Handles message from Hub
        /// </summary>
        /// <param name="hubMessage">ResousreEvent message</param>
        public void HandleMessage(HubMessage hubMessage)
        {
            try
            {
                // Only HubAudit payloads are processed; others are ignored without logging.
                if (hubMessage.TryGetRequest(out HubAudit auditData))
                {
                    SendResourceStatus(auditData);
                }
            }
            catch (Exception exception)
            {
                logger.LogError(exception, nameof(HandleMessage));
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Sends the resource status to appropriate subscribers
        /// </summary>
        /// <param name="auditData">Audit data payload from hub for resource status changes</param>
        private void SendResourceStatus(HubAudit auditData)
        {
            // An audit with neither workflow status nor step status is not forwarded, which keeps
            // app audit events that share this channel out of resource status subscribers.
            if (auditData.WorkflowStatus != null || auditData.WorkflowStepStatus != null)
            {
                // this check is added since app audit events are also being sent through resource status events
                logger.LogInformation("Sending ResourceStatusCommunicationEvent.");
                Messenger.Send(new ResourceStatusCommunicationEvent(auditData));
            }
        }

        #endregion
    }
}
