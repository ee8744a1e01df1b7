/*
 * Declares an asynchronous yes-or-no check, per organization group identifiers, of whether a
 * feature flag is enabled.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Services.DesiredState
{
    public interface IDeviceMaintenanceModeConfiguration
    {
        Task<bool> IsFeatureFlagEnabledAsync(OrganizationGroupIdentifiers ogUuids, CancellationToken cancellationToken);
    }
}
