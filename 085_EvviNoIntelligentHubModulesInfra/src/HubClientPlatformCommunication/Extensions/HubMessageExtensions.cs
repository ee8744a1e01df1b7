/*
 * Converts a HubMessage's content into a typed request and turns missing content, exceptions and
 * default results into false.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using EvviNo.Hub.Sdk.ClientPlatform.Api;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication.Extensions
{
    public static class HubMessageExtensions
    {
        public static bool HasValue(this HubMessage message)
        {
            return message.Content != null;
        }

        public static bool TryGetRequest<T>(this HubMessage message, [MaybeNullWhen(false)] out T request)
        {
            try
            {
                if (!message.HasValue())
                {
                    request = default;
                    return false;
                }

                request = message.Content.ExtractValue(default(T));
                // A result equal to default(T) counts as failure, so 0, false or null can never
                // come back as a successful request.
                return !EqualityComparer<T>.Default.Equals(request, default(T));
            }
            catch
            {
                // requests default to null
                request = default;
                // Any exception from extraction ends here with the same false result.
                return false;
            }
        }
    }
}
