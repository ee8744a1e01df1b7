/*
 * Always reports DeviceAndUser as the current execution context, returned as an already completed
 * task with no lookup.
 */
using System.Threading.Tasks;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Interfaces;

namespace LanvaRen.UEM.WorkflowEngine.Services
{
    public class DefaultDeviceContextProvider : IDeviceContextProvider
    {
        public Task<DeviceContext> GetCurrentExecutionContextAsync()
        {
            return Task.FromResult(DeviceContext.DeviceAndUser);
        }
    }
}
