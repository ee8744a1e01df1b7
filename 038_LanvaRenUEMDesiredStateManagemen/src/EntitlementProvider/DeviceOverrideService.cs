/*
 * Both services answer override lookups with an already-completed task that holds a new empty
 * list, one for device overrides and one for resource overrides. Neither reads the user, device or
 * resource-type arguments, so every call returns no overrides.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
namespace LanvaRen.UEM.DesiredStateManagement.EntitlementProvider
{
    public class DeviceOverrideService : IActionExecutor
    {
        public Task<IReadOnlyCollection<Entity.DeviceOverride>> GetOverridesAsync(Guid userUuid, Guid deviceUuid, IEnumerable<ResourceType> typeofResources)
        {
            return Task.FromResult<IReadOnlyCollection<Entity.DeviceOverride>>(new List<Entity.DeviceOverride>());
        }
    }

    public class ResourceOverrideService: IResourceOverrideService
    {
        public Task<IReadOnlyCollection<Entity.ResourceOverride>> GetOverridesAsync(Guid userUuid, Guid deviceUuid, IEnumerable<ResourceType> typeofResources)
        {
            return Task.FromResult<IReadOnlyCollection<Entity.ResourceOverride>>(new List<Entity.ResourceOverride>());
        }
    }
}
