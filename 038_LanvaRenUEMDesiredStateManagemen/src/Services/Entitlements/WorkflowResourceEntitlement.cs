/*
 * Gets a device's workflow entitlements in two repository steps: first the device's workflow
 * assignments, then the workflow metadata for those assignments. It keeps only published workflows
 * aimed at device or hybrid targets.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Repository;

namespace LanvaRen.UEM.DesiredStateManagement.Services.Entitlements
{
    /// <summary>
    /// Resource entitlement implementation for Workflow
    /// </summary>
    public sealed class WorkflowResourceEntitlement : IResourceEntitlement
    {
        private readonly IEntitlementRepository entitlementRepository;

        public WorkflowResourceEntitlement(IEntitlementRepository entitlementRepository)
        {
            this.entitlementRepository = entitlementRepository;
        }

        public async Task<IEnumerable<Entity.Entitlement>> GetEntitlementsAsync(DeviceEntitlementsRequest request)
        {
            var workflowAssignments = await entitlementRepository.GetDeviceWorkflowAssignmentsAsync(request).ConfigureAwait(false);

            // Metadata loading takes the assignments fetched above, so these calls must stay in
            // this order.
            var workflows = await entitlementRepository.LoadWorkflowMetaDataAsync(workflowAssignments).ConfigureAwait(false);

            // A workflow is dropped if its status is NotPublished or its target is neither Device
            // nor Hybrid. The filter is deferred and runs each time the result is enumerated.
            return workflows.Where((wfEntitlement) => wfEntitlement.AssignmentStatus != AssignmentStatus.NotPublished && 
                                    (wfEntitlement.WorkflowTarget == WorkflowTarget.Device || wfEntitlement.WorkflowTarget == WorkflowTarget.Hybrid));
        }
    }
}
