/*
 * Reports whether root of trust is enabled for the resource type in the request. The answer comes
 * from the root of trust helper and is returned in a new config object that echoes the requested
 * type. Exceptions are logged and mapped to an Error status.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.Business.RootOfTrust;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;

namespace EvviNo.Hub.Win32Agent.ClientApi.Handlers.RootOfTrust
{
    public class RotConfigHandler : RequestHandler<RootOfTrustConfig, RootOfTrustConfig>, IWin32Agent
    {
        private readonly IRootOfTrustHelper rootOfTrustHelper;
        private readonly ILogger<RotConfigHandler> logger;

        public RotConfigHandler(IRootOfTrustHelper rootOfTrustHelper, ILogger<RotConfigHandler> logger)
        {
            this.rootOfTrustHelper = rootOfTrustHelper;
            this.logger = logger;
        }

        public override async Task<(MessageStatus, RootOfTrustConfig)> HandlerAsync(string messageId, RootOfTrustConfig request)
        {
            logger.LogInformation("Received Root Of Trust Config Request, Id: {MessageId}", messageId);
            RootOfTrustConfig response = new RootOfTrustConfig();
            try
            {
                // The resource type is copied before the helper call, so even an error response
                // tells the caller which type was asked about.
                response.ResourceType = request.ResourceType;
                response.IsEnabled = await rootOfTrustHelper.IsRootOfTrustEnabledAsync(request.ResourceType).ConfigureAwait(false);

                logger.LogInformation("Populated Root Of Trust Config Response, Id: {MessageId}, RoTEnabled: {IsEnabled}",
                    messageId, response.IsEnabled);
                return (MessageStatus.Ok, response);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Populate Root Of Trust Config, Id: {MessageId}", messageId);
                // A null request also ends up here, through the NullReferenceException at 193,
                // with ResourceType and IsEnabled left at their defaults.
                return (MessageStatus.Error, response);
            }
        }
    }
}
