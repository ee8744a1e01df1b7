/*
 * Reacts to a hub message that carries a BitLocker prompt request. When the message's request can
 * be read as a BitlockerPrompt, it logs the prompt and opens the BitLocker encryption page,
 * passing the message id as the REQUEST_ID navigation parameter. Any other message passes through
 * without effect.
 */
using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;


namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubMessageHandlers
{
    /// <summary>
    /// This is BitLocker Prompt Handler
    /// </summary>
    public class BitLockerPromptHandler : IHubMessageHandler
    {
        /// <summary>
        /// This is an implicit constructor having logger
        /// </summary>
        /// <param name="logger"></param>
        public BitLockerPromptHandler(ILogger<BitLockerPromptHandler> logger)
        {
            // The logger is checked before it is stored, so a missing logger fails here and not on
            // the first log call.
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
        }

        /// <summary>
        /// This is an logger instance
        /// </summary>
        private ILogger<BitLockerPromptHandler> logger { get; }

        /// <summary>
        /// This event handler handles the BitLocker prompt
        /// </summary>
        /// <param name="hubMessage"></param>
        public void HandleMessage(HubMessage hubMessage)
        {
            try
            {
                // When TryGetRequest returns false, nothing is logged and no navigation happens.
                if (hubMessage.TryGetRequest(out BitlockerPrompt bitLockerPrompt))
                {
                    logger.LogInformation(" Received BitlockerPrompt {id}, {prompt}", hubMessage.Id, bitLockerPrompt.ToString());
                    NavigationParameters navigationParameters = new();
                    navigationParameters.Add("REQUEST_ID", hubMessage.Id);
                    HubExperiences.BitLockerEncryptionPage.Navigate(navigationParameters, false);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Only OperationCanceledException is caught here; any other exception reaches the
                // caller.
                logger.LogError(ex, "HandleMessage");
            }
        }
    }
}
