/*
 * Builds an authentication client from a set of provisioning parameters.
 */
using Intel.Ccs.Client.Wrappers;

namespace Intel.Ccs.Client.OAuth
{
    internal interface IAuthenticationClientFactory
    {
        IAuthenticationClient Create(ProvisioningParameters provisioningParameters);
    }
}
