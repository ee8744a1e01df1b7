/*
 * Declares asynchronous storage of policy IDs under setting keys, lookup of the device UUID, and
 * clearing a pending policy by its expected ID.
 */
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.Deem
{
    public interface IDeemPolicyStore
    {
        Task<bool> SaveStoredPolicyIdAsync(Guid policyId, string settingKey);
        Task<Guid?> GetStoredPolicyIdAsync(string settingKey);
        Task<Guid?> GetDeviceUuidAsync();
        Task<bool> ClearPendingAsync(Guid expectedPolicyId);
    }
}
