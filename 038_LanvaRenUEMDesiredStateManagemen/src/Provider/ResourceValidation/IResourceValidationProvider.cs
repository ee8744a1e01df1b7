using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation;
using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Provider.ResourceValidation
{
    public interface IResourceValidationProvider
    {
        /// <summary>
        /// Internal method to ValidateResource
        /// </summary>
        /// <param name="deviceUuid">Device Uuid.</param>
        /// <param name="tenantUuid">Device's tenant Uuid.</param>
        /// <param name="resourceValidationRequest">List of resource to validate against their conditions.</param>
        /// <returns>A list of ResourceValidationResponse that indicates whether the given resource shall proceed to next state.</returns>
        Task<Result<List<ResourceValidationResponse>>> ValidateResourceAsync(Guid deviceUuid, Guid tenantUuid,
            List<ResourceValidationRequest> resourceValidationRequest);
    }
}
