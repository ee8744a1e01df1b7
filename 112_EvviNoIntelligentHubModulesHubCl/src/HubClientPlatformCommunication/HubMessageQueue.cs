/*
 * Adds each request to the base queue only after cancelling and removing the first waiting
 * response, so a new message takes the place of the one already pending.
 */
using System.Linq;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Models;

namespace EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.HubClientPlatformCommunication
{
    public class HubMessageQueue : HubClientQueue<HubMessage, HubResponse>, IHubMessageQueue
    {
        public override bool TryAddToQueue(string id, string message, RequestRecord<HubMessage> request, ResponseRecord<HubResponse> response)
        {
            // On an empty map, FirstOrDefault gives a default pair with a null key, which the
            // empty-key check skips; an entry that is already cancelled is left alone.
            var cancelResponse = _ResponseMap.FirstOrDefault();
            if (!string.IsNullOrEmpty(cancelResponse.Key) && !cancelResponse.Value.IsCancelled)
            {
                cancelResponse.Value.Cancel();
                TryDelete(cancelResponse.Value.RequestId);
            }
            return base.TryAddToQueue(id, message, request, response);
        }
    }
}
