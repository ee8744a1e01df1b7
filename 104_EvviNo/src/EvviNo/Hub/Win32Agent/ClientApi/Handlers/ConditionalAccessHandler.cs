/*
 * Handles a conditional access sync request by first writing an agent setting and then running the
 * Google resource id sync. The sync result goes back in a ConditionalAccess object. Any exception
 * from either step is logged and turned into an Error status instead of propagating. The class is
 * disposable, but disposal only records that it happened.
 */
using VELVEREN.Win32.Unified.GoogleEv;
using Core.Business;
using Core.Model;
using Core.Provider;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers
{
    public class ConditionalAccessHandler : RequestHandler<ConditionalAccess>, IWin32Agent, IDisposable
    {
        private readonly IHandleGoogleEvIntegration handleGoogleEvIntegration;
        private readonly ILogger<ConditionalAccessHandler> logger;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        /// <summary>
        /// Set once by Dispose(bool) so that repeated Dispose calls return early; nothing else
        /// reads it.
        /// </summary>
        private bool disposed = false;
        public ConditionalAccessHandler(IHandleGoogleEvIntegration handleGoogleEvIntegration, ILogger<ConditionalAccessHandler> logger,
            IAgentSettingBusiness agentSettingBusiness)
        {
            this.handleGoogleEvIntegration = handleGoogleEvIntegration;
            this.logger = logger;
            this.agentSettingBusiness = agentSettingBusiness;
        }

        public override async Task<(MessageStatus, ConditionalAccess)> HandlerAsync(string messageId)
        {
            logger.LogInformation("Received conditional access sync request, Id: {messageId}", messageId);
            var conditionalAccess = new ConditionalAccess();
            try
            {
                logger.LogDebug("SyncGoogleEvResourceIds triggered from Conditional Access Handler");
                // The setting is written before the sync and awaited first, so a failure while
                // saving skips the sync entirely and goes to the Error path.
                await agentSettingBusiness.SaveAgentSettingAsync(new AgentSettingModel
                {
                    Key = "GoogleConditionalAccessEnabled",
                    Value = string.Empty
                }).ConfigureAwait(false);
                // The sync is called with true, and its result is stored as SyncGoogle and also
                // written to the completion log line.
                conditionalAccess.SyncGoogle = await handleGoogleEvIntegration.SyncGoogleEvResourceIdsAsync(true).ConfigureAwait(false);
                logger.LogInformation("Conditional access sync completed Response, Id: {messageId}, {status}", messageId, conditionalAccess.SyncGoogle);
                return (MessageStatus.Ok, conditionalAccess);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error syncing conditional access request. Id: {messageId}", messageId);
                // On failure the caller still gets an object, with SyncGoogle left at its default
                // unless the sync returned before a later step threw.
                return (MessageStatus.Error, conditionalAccess);
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases no resources; after the first call it just returns.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            disposed = true;
        }
    }
}
