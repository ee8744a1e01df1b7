/*
 * Declares two asynchronous email lookups, one returning a GreenBox domain response and the other
 * a group ID response.
 */
using System.Threading.Tasks;

using EvviNo.Hub.Sdk.Console.DataContracts.Autodiscovery;

namespace EvviNo.Hub.Sdk.Console.Apis;

public interface IAutodiscoveryApi
{
    Task<GreenBoxDomainLookupResponse> EmailDiscoveryAsync(string email);

    Task<GroupIdLookupResponse> LookupGroupIdAsync(string email);
}
