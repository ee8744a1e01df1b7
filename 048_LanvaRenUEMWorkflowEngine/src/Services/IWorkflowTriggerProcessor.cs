/*
 * Declares triggering all workflows for an event on one device, with no result value.
 */
using LanvaRen.UEM.WorkflowEngine.Entity;
using Task = System.Threading.Tasks.Task;
using System;
using System.Threading.Tasks;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public interface IWorkflowTriggerProcessor
    {
        Task TriggerAllWorkflowsForEventAsync(TriggerEvent triggerEvent, Guid deviceUuid);
    }
}
