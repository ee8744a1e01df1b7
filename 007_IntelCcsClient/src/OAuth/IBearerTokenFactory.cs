/*
 * Turns an authentication client into an Abstractions.IBearerToken instance.
 */
namespace Intel.Ccs.Client.OAuth
{
    internal interface IBearerTokenFactory
    {
        Abstractions.IBearerToken Create(IAuthenticationClient authenticationClient);
    }
}
