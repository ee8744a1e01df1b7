/*
 * Produces an HTTP client wrapper from a supplied bearer token.
 */
using Intel.Ccs.Client.Abstractions;
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.OAuth
{
    internal interface IAuthorizedClientFactory
    {
        IHttpClientWrapper Create(IBearerToken bearerToken);
    }
}
