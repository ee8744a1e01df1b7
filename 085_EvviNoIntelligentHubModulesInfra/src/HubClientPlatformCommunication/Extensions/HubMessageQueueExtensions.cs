/*
 * Typed helpers over a message queue: one finds a message by request id and converts it through
 * HubMessageExtensions, and the other wraps a value in a HubResponse and sends it under that id.
 */
using System.Diagnostics.CodeAnalysis;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions
{
    public static class HubMessageQueueExtensions
    {
        public static bool TryGetRequest<T>(this IHubMessageQueue hubMessageQueue, string requestId, [MaybeNullWhen(false)] out T request)
        {
            if (hubMessageQueue.TryGetRequest(requestId, out var hubMessage) && hubMessage.TryGetRequest(out request))
            {
                return true;
            }

            // Reached for an unknown id and for a failed conversion alike.
            request = default;
            return false;
        }

        public static bool SendResponse<T>(this IHubMessageQueue hubMessageQueue, string requestId, T response)
        {
            var hubResponse = new HubResponse() { Content = new HubData() };
            hubResponse.Content.Set(response);

            return hubMessageQueue.SendResponse(requestId, hubResponse);
        }
    }
}
