/*
 * Declares fetching a configuration string asynchronously for a device ID and policy ID.
 */
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.Providers
{
    public interface IDeemConfigApiProvider
    {
        Task<string> FetchConfigurationAsync(Guid deviceId, Guid policyId);
    }
}
