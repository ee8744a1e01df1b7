using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Repository
{
    public interface IEntitlementRepository
    {
        /// <summary>
        /// This is to get Workflow Resources assigned to device
        /// </summary>
        Task<List<WorkflowResource>> GetDeviceWorkflowAssignmentsAsync(DeviceEntitlementsRequest request);


        Task<System.Collections.Generic.ICollection<WorkflowEntitlement>> LoadWorkflowMetaDataAsync(IEnumerable<WorkflowResource> workflowResources);

        /// <summary>
        /// To get smartGroups of a device
        /// </summary>
        /// <param name="deviceUuid">DeviceUuid</param>
        /// <returns>List of Guid</returns>
        Task<ISet<Guid>> GetSmartGroupsAsync(Guid deviceUuid);

        /// <summary>
        /// To query entitlement db and get profile entitlement for a given device.
        /// </summary>
        /// <param name="deviceRequest">Device for which the entitlements is required.</param>
        /// <returns>Profile entitlements for the given device</returns>
        Task<List<ProfileEntitlement>> GetProfileEntitlementsAsync(DeviceEntitlementsRequest deviceRequest);

        /// <summary>
        /// To query entitlement db and get application entitlements for a given device.
        /// </summary>
        /// <param name="deviceRequest">Device for which the entitlements is required.</param>
        /// <returns>Application entitlements for the given device</returns>
        Task<List<ApplicationEntitlement>> GetApplicationEntitlementsAsync(DeviceEntitlementsRequest deviceRequest);

        /// <summary>
        /// To query entitlement db and get time window entitlements for a given device.
        /// </summary>
        /// <param name="deviceRequest">Device for which the entitlements is required</param>
        /// <returns>Time window entitlements for the given device</returns>
        Task<List<TimeWindowEntitlement>> GetTimeWindowEntitlementsAsync(DeviceEntitlementsRequest deviceRequest);
    }
}
