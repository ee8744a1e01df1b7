/*
 * Reports the maintenance-mode feature flag as always disabled, ignoring the organization group
 * identifiers and cancellation token, and completes synchronously.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Services.DesiredState;
using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.DSM.Providers
{
    public class DeviceMaintenanceModeConfiguration : IDeviceMaintenanceModeConfiguration
    {
        public Task<bool> IsFeatureFlagEnabledAsync(OrganizationGroupIdentifiers ogUuids, CancellationToken cancellationToken)
        {
            return Task.FromResult(false);
        }
    }
}
