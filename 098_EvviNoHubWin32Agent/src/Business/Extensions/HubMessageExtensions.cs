/*
 * Extension helpers that test whether a HubMessage carries Content and extract that Content as a
 * typed value.
 */
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.Hub.Win32Agent.Business.Extensions
{
    public static class HubMessageExtensions
    {
        public static bool HasValue(this HubMessage message)
        {
            return message.Content != null;
        }

        public static bool TryGetContent<T>(this HubMessage message, out T content)
        {
            if (!message.HasValue())
            {
                content = default(T);

                return false;
            }

            content = message.Content.ExtractValue(default(T));

            // Also false when extraction yields null; for a non-nullable value type T this check
            // can never fail.
            return content != null;
        }
    }
}
