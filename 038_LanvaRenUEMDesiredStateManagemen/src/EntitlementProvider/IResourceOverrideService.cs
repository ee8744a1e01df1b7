using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.EntitlementProvider
{
	/// <summary>
	/// Overrides provider.
	/// </summary>
	public interface IResourceOverrideService
	{
		/// <summary>
		/// Get resource overrides by calling desired state service.
		/// </summary>
		/// <param name="userUuid"> User uuid.</param>
		/// <param name="deviceUuid">Device uuid.</param>
		/// <param name="typeofResources">List of resource types.</param>
		/// <returns>Collection of resource overrides.</returns>
		Task<IReadOnlyCollection<ResourceOverride>> GetOverridesAsync(
			Guid userUuid,
			Guid deviceUuid,
			IEnumerable<ResourceType> typeofResources);
    }
}
