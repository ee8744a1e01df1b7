/*
 * Context for running a workflow on one device; the trigger is required and fixed at construction,
 * while the persisted device workflow can be set later.
 */
using System;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public sealed class WorkflowExecutionContext
    {
        public WorkflowExecutionContext(TriggerMessage trigger, Guid deviceUuid)
        {
            Trigger = trigger ?? throw new ArgumentNullException(nameof(trigger));
            DeviceUuid = deviceUuid;
        }

        public TriggerMessage Trigger { get; }
        public Guid DeviceUuid { get; }
        public DeviceWorkflow PersistedDeviceWorkflow { get; set; }
    }
}
